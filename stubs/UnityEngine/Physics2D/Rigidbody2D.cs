// Stand-in for the Unity engine: Rigidbody2D, moved by velocity, gravity and forces in each fixed step.
namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        public RigidbodyType2D bodyType;
        public bool simulated = true;
        private Vector2 force;
        private Vector2? target;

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

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) velocity += f / mass; else force += f;
        }

        /// <summary>Moves the body there during the next fixed step.</summary>
        public void MovePosition(Vector2 p) { target = p; }

        internal void Integrate(float dt)
        {
            if (bodyType == RigidbodyType2D.Static) { velocity = Vector2.zero; return; }
            if (bodyType == RigidbodyType2D.Dynamic) velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
            force = Vector2.zero;
            if (target.HasValue) { position = target.Value; target = null; }
            else if (velocity.x != 0f || velocity.y != 0f) position += velocity * dt;
        }
    }
}
