using System.Collections.Generic;
using UnityEngine;

namespace Egg.CameraSystem
{
    /// <summary>
    /// An area of the level, size wide and high around this object, where the camera stops
    /// following the player and holds on the area's centre, for as long as the object is active
    /// and the player is inside.
    /// </summary>
    public class CameraZone : MonoBehaviour
    {
        public Vector2 size = new Vector2(32f, 18f);

        private static readonly List<CameraZone> _activeZones = new List<CameraZone>();

        void OnEnable()
        {
            _activeZones.Add(this);
        }

        void OnDisable()
        {
            _activeZones.Remove(this);
        }

        /// <summary>
        /// The first active zone holding the point, or null.
        /// </summary>
        public static CameraZone Find(Vector2 point)
        {
            foreach (CameraZone zone in _activeZones)
            {
                Vector2 offset = point - (Vector2)zone.transform.position;
                if (Mathf.Abs(offset.x) <= zone.size.x * 0.5f && Mathf.Abs(offset.y) <= zone.size.y * 0.5f) return zone;
            }
            return null;
        }
    }
}
