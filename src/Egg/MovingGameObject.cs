using UnityEngine;

namespace Egg
{
    /// <summary>
    /// Base of level objects that move (patrolling platforms, puke pools). After the object has
    /// moved in a frame, the characters standing on or holding its collider are carried by the
    /// same distance, and those in its way are pushed (or squished) by Controller2D.
    /// </summary>
    public class MovingGameObject : MonoBehaviour
    {
        [Tooltip("The solid collider characters stand on; defaults to the first one on this object or its children")]
        public Collider2D platformCollider;
        [Tooltip("A jump longer than this in one frame is a reset, such as a respawn, and carries nobody")]
        public float teleportDistance = 2f;

        private Controller2D[] _riders = new Controller2D[0];
        private Vector3 _lastPosition;

        protected virtual void Start()
        {
            if (platformCollider == null) platformCollider = GetComponentInChildren<Collider2D>();
            _riders = FindObjectsOfType<Controller2D>();
            _lastPosition = transform.position;
        }

        void LateUpdate()
        {
            if (!Application.isPlaying) return;

            Vector3 moved = transform.position - _lastPosition;
            _lastPosition = transform.position;
            if (moved == Vector3.zero || moved.sqrMagnitude > teleportDistance * teleportDistance || platformCollider == null) return;

            // Only characters within this frame's move of the collider can ride, hold or be pushed;
            // MoveByPlatform would carry any other one whose input runs along the move.
            Bounds bounds = platformCollider.bounds;
            Bounds reach = new Bounds(bounds.center, bounds.size + Vector3.one * (2f * moved.magnitude + 0.1f));
            foreach (Controller2D rider in _riders)
            {
                if (rider != null && reach.Intersects(rider.collider.bounds)) rider.MoveByPlatform(moved, platformCollider);
            }
        }
    }
}
