// Stand-in for BitBender Games' Mobile Touch Camera: drag detection from the engine's touches and a camera dragged inside a boundary.
using System;
using UnityEngine;

namespace BitBenderGames
{
    /// <summary>Follows the first finger each frame: a move past dragStartDistance starts a drag, lifting the finger stops it.</summary>
    public class TouchInputController : MonoBehaviour
    {
        public float dragStartDistance = 10f;
        public float longTapDuration = 0.8f;

        /// <summary>Screen position where the drag began, and whether the finger was held long before moving.</summary>
        public event Action<Vector3, bool> OnDragStart;
        /// <summary>Screen positions of the drag start and of the finger now.</summary>
        public event Action<Vector3, Vector3> OnDragUpdate;
        /// <summary>Screen position where the finger lifted, and its last speed in pixels per second.</summary>
        public event Action<Vector3, Vector3> OnDragStop;

        private int finger = -1;
        private bool dragging;
        private Vector3 startPos, lastPos, momentum;
        private float downTime;

        private void Update()
        {
            foreach (Touch t in Input.touches)
            {
                if (finger < 0 && t.phase == TouchPhase.Began)
                {
                    finger = t.fingerId;
                    startPos = lastPos = t.position;
                    momentum = Vector3.zero;
                    downTime = Time.unscaledTime;
                }
                if (t.fingerId != finger) continue;
                Vector3 pos = t.position;
                if (t.phase == TouchPhase.Moved) momentum = (pos - lastPos) / Mathf.Max(Time.unscaledDeltaTime, 1e-4f);
                lastPos = pos;
                if (!dragging && t.phase != TouchPhase.Ended && (pos - startPos).magnitude > dragStartDistance)
                {
                    dragging = true;
                    OnDragStart?.Invoke(startPos, Time.unscaledTime - downTime >= longTapDuration);
                }
                if (dragging && t.phase != TouchPhase.Ended) OnDragUpdate?.Invoke(startPos, pos);
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) EndDrag();
            }
            if (finger >= 0 && Array.FindIndex(Input.touches, t => t.fingerId == finger) < 0) EndDrag();
        }

        private void OnDisable() { EndDrag(); }

        private void EndDrag()
        {
            finger = -1;
            if (!dragging) return;
            dragging = false;
            OnDragStop?.Invoke(lastPos, momentum);
        }
    }

    /// <summary>Moves its camera with TouchInputController drags, kept inside boundaryMin..boundaryMax (world units).</summary>
    public class MobileTouchCamera : MonoBehaviour
    {
        public Vector2 boundaryMin = new Vector2(-1000f, -1000f);
        public Vector2 boundaryMax = new Vector2(1000f, 1000f);

        private Camera cam;
        private TouchInputController input;
        private Vector3 dragStartCamPos;

        private void Start()
        {
            cam = GetComponent<Camera>();
            input = GetComponent<TouchInputController>();
            if (input == null) return;
            input.OnDragStart += (pos, isLongTap) => dragStartCamPos = transform.position;
            input.OnDragUpdate += (start, current) =>
            {
                Vector3 delta = cam != null ? cam.ScreenToWorldPoint(current) - cam.ScreenToWorldPoint(start) : current - start;
                delta.z = 0f;
                transform.position = GetClampToBoundaries(dragStartCamPos - delta);
            };
        }

        /// <summary>The nearest camera position whose view stays inside the boundary (centred when the view is larger).</summary>
        public Vector3 GetClampToBoundaries(Vector3 newPosition)
        {
            if (cam == null) cam = GetComponent<Camera>();
            float halfH = cam != null ? cam.orthographicSize : 0f;
            float halfW = cam != null ? halfH * cam.aspect : 0f;
            newPosition.x = Clamp(newPosition.x, boundaryMin.x + halfW, boundaryMax.x - halfW);
            newPosition.y = Clamp(newPosition.y, boundaryMin.y + halfH, boundaryMax.y - halfH);
            return newPosition;
        }

        private static float Clamp(float v, float min, float max) { return min > max ? (min + max) * 0.5f : Mathf.Clamp(v, min, max); }
    }
}
