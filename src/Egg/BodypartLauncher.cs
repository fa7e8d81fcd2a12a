using UnityEngine;

namespace Egg
{
    /// <summary>
    /// One piece of a pickup. When the pickup is picked (its OnEntityKill), the piece is thrown up
    /// out of it, spins and falls for duration seconds, then hides and reports to the pickup
    /// (PickupAnimationComplete), which counts the piece. The pickup shows it again on respawn.
    /// </summary>
    public class BodypartLauncher : MonoBehaviour
    {
        public float minSpeed = 4f;
        public float maxSpeed = 8f;
        [Tooltip("Degrees either side of straight up")]
        public float spreadAngle = 45f;
        public float gravity = -30f;
        [Tooltip("Degrees per second")]
        public float spin = 540f;
        public float duration = 0.6f;

        private Pickup _pickup;
        private Transform _parent;
        private Vector3 _localPosition;
        private Quaternion _localRotation;
        private Vector3 _velocity;
        private float _timeLeft;
        private bool _isFlying;

        void Awake()
        {
            _pickup = GetComponentInParent<Pickup>();
            _parent = transform.parent;
            _localPosition = transform.localPosition;
            _localRotation = transform.localRotation;
            if (_pickup != null) _pickup.OnEntityKill.AddListener(Launch);
        }

        /// <summary>
        /// The piece leaves the pickup's hierarchy, so it keeps flying when the pickup is disabled.
        /// </summary>
        public void Launch()
        {
            if (_isFlying || !gameObject.activeInHierarchy) return;

            float angle = (90f + Random.Range(-spreadAngle, spreadAngle)) * Mathf.Deg2Rad;
            _velocity = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * Random.Range(minSpeed, maxSpeed);
            _timeLeft = duration;
            _isFlying = true;
            transform.SetParent(_pickup != null ? _pickup.transform.parent : null, true);
        }

        void Update()
        {
            if (!_isFlying) return;

            _velocity.y += gravity * Time.deltaTime;
            transform.position += _velocity * Time.deltaTime;
            transform.Rotate(0f, 0f, spin * Time.deltaTime);

            _timeLeft -= Time.deltaTime;
            if (_timeLeft <= 0f) Land();
        }

        /// <summary>
        /// Back in place inside the pickup: hidden and counted while it is picked, shown if the
        /// pickup has respawned meanwhile.
        /// </summary>
        private void Land()
        {
            _isFlying = false;
            transform.SetParent(_parent, false);
            transform.localPosition = _localPosition;
            transform.localRotation = _localRotation;

            bool isPicked = _pickup != null && _pickup.isPickedUp;
            gameObject.SetActive(!isPicked);
            if (isPicked) _pickup.PickupAnimationComplete();
        }
    }
}
