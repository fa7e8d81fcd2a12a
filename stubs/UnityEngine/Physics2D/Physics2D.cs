// Stand-in for the Unity engine: Physics2D raycasts and the trigger messages of each fixed step.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Vector2 point, normal;
        public float distance;
        internal Collider2D m_Collider;

        public Collider2D collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.m_Collider != null; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public static Vector2 gravity = new Vector2(0f, -9.81f);

        private const float TouchEpsilon = 1e-4f;
        private class Contact { public Collider2D a, b; public Rigidbody2D ra, rb; public bool seen; }
        private static readonly List<Contact> contacts = new List<Contact>();

        internal struct Shape
        {
            public bool circle;
            public Vector2 c, lo, hi;
            public float r;
            public static Shape Box(Vector2 a, Vector2 b) { Vector2 lo = Vector2.Min(a, b), hi = Vector2.Max(a, b); return new Shape { lo = lo, hi = hi, c = (lo + hi) * 0.5f }; }
            public static Shape Round(Vector2 c, float r) { return new Shape { circle = true, c = c, r = r, lo = c - new Vector2(r, r), hi = c + new Vector2(r, r) }; }
        }

        static Physics2D()
        {
            Engine.OnFixedStep += Step;
            Engine.OnReset += () => { contacts.Clear(); gravity = new Vector2(0f, -9.81f); };
        }

        /// <summary>Runs the static constructor, which hooks the physics step into the engine loop.</summary>
        internal static void Hook() { }

        // ---- queries ----

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            RaycastHit2D best = default(RaycastHit2D);
            foreach (RaycastHit2D h in Cast(origin, direction, distance, layerMask, minDepth, maxDepth))
                if (!best || h.distance < best.distance) best = h;
            return best;
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        {
            return Cast(origin, direction, distance, layerMask, minDepth, maxDepth).OrderBy(h => h.distance).ToArray();
        }

        private static List<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float distance, int mask, float minDepth, float maxDepth)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 d = direction.normalized;
            foreach (Collider2D c in Live())
            {
                float dist; Vector2 n;
                if (!Matches(c, mask, minDepth, maxDepth) || !c.Cast(origin, d, distance, out dist, out n)) continue;
                hits.Add(new RaycastHit2D { point = origin + d * dist, normal = n, distance = dist, m_Collider = c });
            }
            return hits;
        }

        private static bool Matches(Collider2D c, int mask, float minDepth, float maxDepth)
        {
            float z = c.transform.position.z;
            return (mask & (1 << c.gameObject.layer)) != 0 && z >= minDepth && z <= maxDepth;
        }

        /// <summary>Enabled colliders on active objects.</summary>
        private static List<Collider2D> Live()
        {
            var list = new List<Collider2D>();
            foreach (Component c in Engine.components)
                if (c is Collider2D col && !c.destroyed && col.enabled && c.gameObject.activeInHierarchy) list.Add(col);
            return list;
        }

        internal static Shape ShapeOf(Collider2D col)
        {
            Vector2 c, lo, hi; float r;
            if (col.Circle(out c, out r)) return Shape.Round(c, r);
            col.Extent(out lo, out hi);
            return Shape.Box(lo, hi);
        }

        internal static bool Touch(Shape a, Shape b, float eps)
        {
            if (a.circle && b.circle) return (a.c - b.c).sqrMagnitude <= (a.r + b.r + eps) * (a.r + b.r + eps);
            if (a.circle || b.circle)
            {
                Shape box = a.circle ? b : a, round = a.circle ? a : b;
                Vector2 p = Vector2.Max(box.lo, Vector2.Min(box.hi, round.c));
                return (p - round.c).sqrMagnitude <= (round.r + eps) * (round.r + eps);
            }
            // Boxes are compared as axis-aligned rectangles, so a rotated box counts by its lo and
            // hi corners. Unity tests a rotated box in its own orientation.
            return a.lo.x <= b.hi.x + eps && b.lo.x <= a.hi.x + eps && a.lo.y <= b.hi.y + eps && b.lo.y <= a.hi.y + eps;
        }

        // ---- the fixed step: bodies move, then contacts are found and reported ----

        private static void Step()
        {
            foreach (Component c in Engine.components.ToArray())
                if (c is Rigidbody2D body && !c.destroyed && c.gameObject.activeInHierarchy) Engine.Guard(() => body.Integrate(Time.fixedDeltaTime));
            List<Collider2D> live = Live();
            List<Shape> shapes = live.ConvertAll(ShapeOf);
            List<Rigidbody2D> bodies = live.ConvertAll(c => c.attachedRigidbody);
            foreach (Contact k in contacts) k.seen = false;
            var events = new List<KeyValuePair<Contact, string>>();
            // Pairs are matched whatever their layers are, while Unity also drops a pair whose two
            // layers are unchecked in the layer collision matrix.
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    Rigidbody2D ra = bodies[i], rb = bodies[j];
                    // Unity's rule: a trigger on one side, a body on at least one side, not the same body.
                    if ((ra == null && rb == null) || (object)ra == rb) continue;
                    // A pair with no trigger is skipped and nothing else handles it. This stub
                    // resolves no collisions and sends no OnCollision*2D messages, while Unity
                    // pushes such bodies apart and reports those contacts.
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (!Touch(shapes[i], shapes[j], TouchEpsilon)) continue;
                    Contact k = contacts.Find(x => ((object)x.a == a && (object)x.b == b) || ((object)x.a == b && (object)x.b == a));
                    if (k != null) { k.seen = true; events.Add(new KeyValuePair<Contact, string>(k, "Stay")); continue; }
                    k = new Contact { a = a, b = b, ra = ra, rb = rb, seen = true };
                    contacts.Add(k);
                    events.Add(new KeyValuePair<Contact, string>(k, "Enter"));
                }
            foreach (Contact k in contacts) if (!k.seen) events.Add(new KeyValuePair<Contact, string>(k, "Exit"));
            contacts.RemoveAll(k => !k.seen);
            foreach (var e in events) Send(e.Key, e.Value);
        }

        private static void Send(Contact k, string phase)
        {
            string message = "OnTrigger" + phase + "2D";
            Deliver(k.a, k.ra, message, k.b);
            Deliver(k.b, k.rb, message, k.a);
        }

        // Every script on the collider's object, and on its body's object when the collider is on a child.
        private static void Deliver(Collider2D self, Rigidbody2D body, string message, object arg)
        {
            To(self.gameObject, message, arg);
            if ((object)body != null && (object)body.gameObject != self.gameObject) To(body.gameObject, message, arg);
        }

        private static void To(GameObject go, string message, object arg)
        {
            if (go == null) return;
            foreach (Component c in go.components.ToArray()) if (!c.destroyed) Engine.Call(c, message, arg);
        }
    }
}
