// Stand-in for the Unity engine: Rigidbody2D, moved by velocity and gravity in each fixed step.
namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public RigidbodyType2D bodyType;
        public bool simulated = true;

        public Rigidbody2D() { Physics2D.Hook(); }

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        internal void Integrate(float dt)
        {
            if (bodyType == RigidbodyType2D.Static) { velocity = Vector2.zero; return; }
            if (bodyType == RigidbodyType2D.Dynamic) velocity += Physics2D.gravity * gravityScale * dt;
            if (velocity.x != 0f || velocity.y != 0f) position += velocity * dt;
        }
    }
}
