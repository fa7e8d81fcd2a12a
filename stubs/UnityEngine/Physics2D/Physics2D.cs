// Stand-in for the Unity engine: Physics2D queries (raycasts, overlaps) and the trigger and collision messages of each fixed step.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Vector2 point, normal;
        public float distance, fraction;
        internal Collider2D m_Collider;

        public Collider2D collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.m_Collider != null; }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        /// <summary>Points from the incoming collider toward the one that receives the message.</summary>
        public Vector2 normal { get; internal set; }
        public float separation { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public Rigidbody2D otherRigidbody { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = -5, AllLayers = -1;
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers = true;

        private const float TouchEpsilon = 1e-4f;
        private class Contact { public Collider2D a, b; public Rigidbody2D ra, rb; public bool trigger, seen; }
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
            Engine.OnReset += () => { contacts.Clear(); gravity = new Vector2(0f, -9.81f); queriesHitTriggers = true; };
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

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        { return Overlap(Shape.Box(point, point), layerMask, minDepth, maxDepth).FirstOrDefault(); }
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        { return Overlap(Shape.Round(point, radius), layerMask, minDepth, maxDepth).FirstOrDefault(); }
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        { return Overlap(Shape.Round(point, radius), layerMask, minDepth, maxDepth).ToArray(); }
        /// <summary>The angle is ignored: the box is axis-aligned.</summary>
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        { return Overlap(Shape.Box(point - size * 0.5f, point + size * 0.5f), layerMask, minDepth, maxDepth).FirstOrDefault(); }
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        { return Overlap(Shape.Box(point - size * 0.5f, point + size * 0.5f), layerMask, minDepth, maxDepth).ToArray(); }
        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers, float minDepth = Mathf.NegativeInfinity, float maxDepth = Mathf.Infinity)
        { return Overlap(Shape.Box(pointA, pointB), layerMask, minDepth, maxDepth).FirstOrDefault(); }

        private static List<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float distance, int mask, float minDepth, float maxDepth)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 d = direction.normalized;
            foreach (Collider2D c in Live())
            {
                float dist; Vector2 n;
                if (!Matches(c, mask, minDepth, maxDepth) || !c.Cast(origin, d, distance, out dist, out n)) continue;
                float fraction = float.IsInfinity(distance) || distance <= 0f ? 0f : dist / distance;
                hits.Add(new RaycastHit2D { point = origin + d * dist, normal = n, distance = dist, fraction = fraction, m_Collider = c });
            }
            return hits;
        }

        private static IEnumerable<Collider2D> Overlap(Shape s, int mask, float minDepth, float maxDepth)
        {
            return Live().Where(c => Matches(c, mask, minDepth, maxDepth) && Touch(ShapeOf(c), s, 0f));
        }

        private static bool Matches(Collider2D c, int mask, float minDepth, float maxDepth)
        {
            float z = c.transform.position.z;
            return (mask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger) && z >= minDepth && z <= maxDepth;
        }

        /// <summary>Enabled colliders on active objects, leaving out those of bodies that are not simulated.</summary>
        private static List<Collider2D> Live()
        {
            var list = new List<Collider2D>();
            foreach (Component c in Engine.components)
                if (c is Collider2D col && !c.destroyed && col.enabled && c.gameObject.activeInHierarchy)
                {
                    Rigidbody2D rb = col.attachedRigidbody;
                    if (rb == null || rb.simulated) list.Add(col);
                }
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
            return a.lo.x <= b.hi.x + eps && b.lo.x <= a.hi.x + eps && a.lo.y <= b.hi.y + eps && b.lo.y <= a.hi.y + eps;
        }

        // ---- the fixed step: bodies move, then contacts are found and reported ----

        private static void Step()
        {
            foreach (Component c in Engine.components.ToArray())
                if (c is Rigidbody2D body && !c.destroyed && body.simulated && c.gameObject.activeInHierarchy) Engine.Guard(() => body.Integrate(Time.fixedDeltaTime));
            List<Collider2D> live = Live();
            List<Shape> shapes = live.ConvertAll(ShapeOf);
            List<Rigidbody2D> bodies = live.ConvertAll(c => c.attachedRigidbody);
            foreach (Contact k in contacts) k.seen = false;
            var events = new List<KeyValuePair<Contact, string>>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    Rigidbody2D ra = bodies[i], rb = bodies[j];
                    // Unity's rule: a body on at least one side, not the same body; solid contacts need a dynamic body.
                    if ((ra == null && rb == null) || (object)ra == rb) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !IsDynamic(ra) && !IsDynamic(rb)) continue;
                    if (!Touch(shapes[i], shapes[j], TouchEpsilon)) continue;
                    Contact k = contacts.Find(x => ((object)x.a == a && (object)x.b == b) || ((object)x.a == b && (object)x.b == a));
                    if (k != null) { k.seen = true; events.Add(new KeyValuePair<Contact, string>(k, "Stay")); continue; }
                    k = new Contact { a = a, b = b, ra = ra, rb = rb, trigger = trigger, seen = true };
                    contacts.Add(k);
                    events.Add(new KeyValuePair<Contact, string>(k, "Enter"));
                }
            foreach (Contact k in contacts) if (!k.seen) events.Add(new KeyValuePair<Contact, string>(k, "Exit"));
            contacts.RemoveAll(k => !k.seen);
            foreach (var e in events) Send(e.Key, e.Value);
        }

        private static bool IsDynamic(Rigidbody2D rb) { return rb != null && rb.bodyType == RigidbodyType2D.Dynamic; }

        private static void Send(Contact k, string phase)
        {
            string message = (k.trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            bool touching = phase != "Exit";
            Deliver(k.a, k.ra, message, k.trigger ? (object)k.b : Describe(k.a, k.b, k.ra, k.rb, touching));
            Deliver(k.b, k.rb, message, k.trigger ? (object)k.a : Describe(k.b, k.a, k.rb, k.ra, touching));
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

        private static Collision2D Describe(Collider2D self, Collider2D other, Rigidbody2D selfBody, Rigidbody2D otherBody, bool touching)
        {
            var col = new Collision2D { collider = other, otherCollider = self, rigidbody = otherBody, otherRigidbody = selfBody, contacts = new ContactPoint2D[0] };
            col.relativeVelocity = (otherBody != null ? otherBody.velocity : Vector2.zero) - (selfBody != null ? selfBody.velocity : Vector2.zero);
            if (!touching) return col;
            Shape s = ShapeOf(self), o = ShapeOf(other);
            Vector2 lo = Vector2.Max(s.lo, o.lo), hi = Vector2.Min(s.hi, o.hi), depth = hi - lo, away = s.c - o.c;
            Vector2 normal = depth.x < depth.y ? new Vector2(away.x < 0f ? -1f : 1f, 0f) : new Vector2(0f, away.y < 0f ? -1f : 1f);
            col.contacts = new[] { new ContactPoint2D { point = (lo + hi) * 0.5f, normal = normal, separation = -Math.Min(depth.x, depth.y), collider = other, otherCollider = self } };
            return col;
        }
    }
}
