using System;
using Egg.Characters.Player;
using Egg.Messages;
using SollaVik;
using UnityEngine;

namespace Egg.CameraSystem
{
    /// <summary>
    /// The game camera rig. While enabled it follows the player smoothly after every frame, or holds
    /// on the centre of an active CameraZone the player is in; each move is announced with
    /// NCameraMoved. Cutscenes disable it and place the rig themselves. The camera is a child, so
    /// shakes move it from cameraOrgLocalPos without moving the rig.
    /// </summary>
    public class CameraController : MonoBehaviour
    {
        public static CameraController Instance;

        public Camera camera;
        [Tooltip("Where the camera looks relative to the player")]
        public Vector2 offset;
        public float smoothTime = 0.15f;

        [NonSerialized]
        public Vector3 cameraOrgLocalPos;

        private Vector3 _velocity;
        private NCameraMoved _movedMsg = new NCameraMoved();

        void Awake()
        {
            Instance = this;
            if (camera == null) camera = GetComponentInChildren<Camera>();
            cameraOrgLocalPos = camera.transform.localPosition;
        }

        void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }

        void LateUpdate()
        {
            Vector3 target;
            if (!GetTarget(out target)) return;
            MoveTo(Vector3.SmoothDamp(transform.position, target, ref _velocity, smoothTime));
        }

        /// <summary>
        /// Jumps straight to the player, e.g. after a respawn or a teleport.
        /// </summary>
        public void UpdateCameraWithoutSmoothing()
        {
            Vector3 target;
            if (!GetTarget(out target)) return;
            _velocity = Vector3.zero;
            MoveTo(target);
        }

        private bool GetTarget(out Vector3 target)
        {
            target = transform.position;
            if (PlayerController.instance == null) return false;

            Vector2 player = PlayerController.instance.transform.position;
            CameraZone zone = CameraZone.Find(player);
            Vector2 look = zone != null ? (Vector2)zone.transform.position : player + offset;
            target = new Vector3(look.x, look.y, transform.position.z);
            return true;
        }

        private void MoveTo(Vector3 position)
        {
            if (position == transform.position) return;
            transform.position = position;
            Messenger.Dispatch(_movedMsg);
        }
    }
}
