// Stand-in for the Unity engine: Rigidbody2D, moved by velocity and gravity in each fixed step.
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public bool isKinematic;

        public Rigidbody2D() { Physics2D.Hook(); }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        internal void Integrate(float dt)
        {
            if (!isKinematic) velocity += Physics2D.gravity * gravityScale * dt;
            if (velocity.x != 0f || velocity.y != 0f) position += velocity * dt;
        }
    }
}
