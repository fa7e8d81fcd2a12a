// Stand-in for the Unity engine: the 2D colliders (boxes and circles exact, polygons as their bounds).
using System;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        protected Collider2D() { Physics2D.Hook(); }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    foreach (Component c in t.gameObject.components) if (c is Rigidbody2D rb && !c.destroyed) return rb;
                return null;
            }
        }

        /// <summary>World-space axis-aligned bounds; rotation is ignored except for polygon points.</summary>
        public Bounds bounds { get { Vector2 lo, hi; Extent(out lo, out hi); return new Bounds(new Vector3((lo.x + hi.x) * 0.5f, (lo.y + hi.y) * 0.5f, transform.position.z), hi - lo); } }

        // Position and scale of a local point, ignoring rotation.
        internal Vector2 Place(Vector2 local)
        {
            Vector3 s = transform.lossyScale, p = transform.position;
            return new Vector2(p.x + (local.x + offset.x) * s.x, p.y + (local.y + offset.y) * s.y);
        }

        internal abstract void Extent(out Vector2 lo, out Vector2 hi);
        internal virtual bool Circle(out Vector2 center, out float radius) { center = Vector2.zero; radius = 0f; return false; }

        /// <summary>Ray against the shape; a start inside gives distance 0 and the reversed direction as normal.</summary>
        internal bool Cast(Vector2 o, Vector2 d, float max, out float dist, out Vector2 normal)
        {
            dist = 0f; normal = -d;
            Vector2 c; float r;
            if (Circle(out c, out r))
            {
                Vector2 m = o - c;
                float cc = m.sqrMagnitude - r * r;
                if (cc <= 0f) return true;
                float b = Vector2.Dot(m, d), disc = b * b - cc;
                if (b > 0f || disc < 0f) return false;
                dist = -b - (float)Math.Sqrt(disc);
                normal = (o + d * dist - c).normalized;
                return dist <= max;
            }
            Vector2 lo, hi;
            Extent(out lo, out hi);
            if (o.x >= lo.x && o.x <= hi.x && o.y >= lo.y && o.y <= hi.y) return true;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int a = 0; a < 2; a++)
            {
                float oa = a == 0 ? o.x : o.y, da = a == 0 ? d.x : d.y, la = a == 0 ? lo.x : lo.y, ha = a == 0 ? hi.x : hi.y;
                if (da == 0f) { if (oa < la || oa > ha) return false; continue; }
                float t1 = (la - oa) / da, t2 = (ha - oa) / da;
                float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
                if (near > tmin) { tmin = near; normal = a == 0 ? new Vector2(-Math.Sign(da), 0f) : new Vector2(0f, -Math.Sign(da)); }
                tmax = Math.Min(tmax, far);
            }
            dist = tmin;
            return tmin <= tmax && tmin >= 0f && tmin <= max;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override void Extent(out Vector2 lo, out Vector2 hi)
        {
            // The box and its offset stay axis-aligned here even on a rotated transform, while a
            // Unity BoxCollider2D turns with the transform.
            Vector2 a = Place(-size * 0.5f), b = Place(size * 0.5f);
            lo = Vector2.Min(a, b); hi = Vector2.Max(a, b);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool Circle(out Vector2 center, out float r)
        {
            Vector3 s = transform.lossyScale;
            center = Place(Vector2.zero);
            r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            return true;
        }

        internal override void Extent(out Vector2 lo, out Vector2 hi)
        {
            Vector2 c; float r;
            Circle(out c, out r);
            lo = c - new Vector2(r, r); hi = c + new Vector2(r, r);
        }
    }

    /// <summary>Acts as the axis-aligned bounds of its world-space points.</summary>
    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] private Vector2[][] paths = { new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) } };

        public Vector2[] GetPath(int index) { return (Vector2[])paths[index].Clone(); }
        public void SetPath(int index, Vector2[] points)
        {
            if (index >= paths.Length)
            {
                int count = paths.Length;
                Array.Resize(ref paths, index + 1);
                for (int i = count; i < paths.Length; i++) paths[i] = new Vector2[0];
            }
            paths[index] = (Vector2[])points.Clone();
        }

        /// <summary>
        /// Rays hit the bounding box here, so they also hit the empty corners of a triangle or the
        /// notch of a concave path, which Unity's exact polygon test misses.
        /// </summary>
        internal override void Extent(out Vector2 lo, out Vector2 hi) { PointBounds(this, paths, out lo, out hi); }

        internal static void PointBounds(Collider2D c, Vector2[][] sets, out Vector2 lo, out Vector2 hi)
        {
            lo = new Vector2(float.PositiveInfinity, float.PositiveInfinity); hi = -lo;
            foreach (Vector2[] set in sets)
                foreach (Vector2 p in set)
                {
                    Vector2 w = c.transform.TransformPoint(p + c.offset);
                    lo = Vector2.Min(lo, w); hi = Vector2.Max(hi, w);
                }
            // With no points the collider becomes a single point at the transform position that
            // rays through it still hit, while an empty Unity PolygonCollider2D has no shape to
            // hit.
            if (lo.x > hi.x) lo = hi = (Vector2)c.transform.position;
        }
    }
}
