// Stand-in for the Unity engine: ParticleSystem, its modules and particles, simulated in 2D each fixed step with collisions against the 2D colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace { Local, World }

    public struct ParticleCollisionEvent
    {
        internal Vector3 m_Intersection, m_Normal, m_Velocity;
        internal Component m_Collider;
        public Vector3 intersection { get { return m_Intersection; } }
        public Vector3 normal { get { return m_Normal; } }
        public Vector3 velocity { get { return m_Velocity; } }
        public Component colliderComponent { get { return m_Collider; } }
    }

    public static class ParticlePhysicsExtensions
    {
        /// <summary>Fills the collisions of this system with that object in the last fixed step; returns their count.</summary>
        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            List<ParticleCollisionEvent> found;
            if (go != null && ps.state.events.TryGetValue(go, out found)) collisionEvents.AddRange(found);
            return collisionEvents.Count;
        }
    }

    /// <summary>Starts stopped. Emits at the transform along its local +X (scale sign included), gravity (0,-9.81) x gravityModifier;
    /// with collision on, each particle step is a Physics2D ray (triggers left out): the hit is recorded, OnParticleCollision goes to both objects, the particle dies.</summary>
    public sealed class ParticleSystem : Component
    {
        static readonly List<ParticleSystem> live = new List<ParticleSystem>();
        /// <summary>
        /// Gravity is fixed here, while Unity scales Physics.gravity, which a project can change.
        /// </summary>
        static readonly Vector2 gravity = new Vector2(0f, -9.81f);

        static ParticleSystem()
        {
            // Particles advance only on fixed steps here, while Unity moves them every rendered
            // frame.
            Engine.OnFixedStep += () => { foreach (ParticleSystem ps in live.ToArray()) if (!ps.destroyed && ps.gameObject.activeInHierarchy) ps.Simulate(Time.fixedDeltaTime); };
            Engine.OnReset += live.Clear;
        }

        /// <summary>
        /// A new system stays stopped until Play, while in Unity playOnAwake is on by default and a
        /// fresh system emits by itself.
        /// </summary>
        ParticleSystem() { live.Add(this); }
        internal override void EngineRemoved() { live.Remove(this); }

        // Settings, written through the module structs.
        MinMaxCurve m_StartSpeed = 5f, m_StartLifetime = 5f, m_GravityModifier = 0f, m_RateOverTime = 10f;
        bool m_CollisionEnabled;
        ParticleSystemSimulationSpace m_Space = ParticleSystemSimulationSpace.Local;
        int m_MaxParticles = 1000;
        LayerMask m_CollidesWith = -1;

        // Runtime state; a clone made by Instantiate gets a fresh one (it starts stopped and empty).
        internal sealed class State
        {
            internal int owner;
            internal bool playing, emitting, hasLast;
            internal float pending;
            internal Vector3 last;
            internal readonly List<Particle> particles = new List<Particle>();
            internal readonly Dictionary<GameObject, List<ParticleCollisionEvent>> events = new Dictionary<GameObject, List<ParticleCollisionEvent>>();
        }
        [NonSerialized] State m_State;
        internal State state { get { if (m_State == null || m_State.owner != GetInstanceID()) m_State = new State { owner = GetInstanceID() }; return m_State; } }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public CollisionModule collision { get { return new CollisionModule(this); } }

        ParticleSystem[] Family(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                State s = ps.state;
                if (s.playing && s.emitting) continue;
                s.playing = s.emitting = true;
                s.pending = 0f;
            }
        }

        /// <summary>Stops emitting; the live particles fly on until they die.</summary>
        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                State s = ps.state;
                s.emitting = false;
                if (s.particles.Count == 0) s.playing = false;
            }
        }

        public void Emit(int count)
        {
            State s = state;
            Vector3 origin = transform.position;
            // Every particle starts at the transform position with the same velocity here, while
            // Unity places and aims them through its shape module, a cone by default.
            Vector3 dir = transform.TransformVector(Vector3.right);
            dir = dir.sqrMagnitude > 1e-12f ? dir.normalized : Vector3.right;
            for (int i = 0; i < count && s.particles.Count < m_MaxParticles; i++)
            {
                s.particles.Add(new Particle { position = origin, velocity = dir * m_StartSpeed.Sample(), remainingLifetime = m_StartLifetime.Sample() });
            }
        }

        void Simulate(float dt)
        {
            State s = state;
            s.events.Clear();
            Vector3 origin = transform.position;
            // Only translation carries over here, while Unity's local space also carries rotation
            // and scale.
            if (m_Space == ParticleSystemSimulationSpace.Local && s.hasLast && origin != s.last)
            {
                Vector3 moved = origin - s.last;
                for (int i = 0; i < s.particles.Count; i++) { Particle p = s.particles[i]; p.position += moved; s.particles[i] = p; }
            }
            s.last = origin;
            s.hasLast = true;
            if (s.playing && s.emitting)
            {
                s.pending += Math.Max(0f, m_RateOverTime.Sample()) * dt;
                int n = (int)s.pending;
                s.pending -= n;
                Emit(n);
            }
            Vector2 g = gravity * m_GravityModifier.Sample();
            for (int i = s.particles.Count - 1; i >= 0; i--)
            {
                Particle p = s.particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f) { s.particles.RemoveAt(i); continue; }
                p.velocity += (Vector3)(g * dt);
                Vector2 step = p.velocity * dt;
                float distance = step.magnitude;
                if (m_CollisionEnabled && distance > 1e-6f)
                {
                    // Trigger colliders are not collided with, as in Unity's collision module.
                    RaycastHit2D hit = Array.Find(Physics2D.RaycastAll(p.position, step / distance, distance, m_CollidesWith), h => !h.collider.isTrigger);
                    if (hit && hit.collider != null)
                    {
                        GameObject other = hit.collider.gameObject;
                        List<ParticleCollisionEvent> list;
                        if (!s.events.TryGetValue(other, out list)) s.events[other] = list = new List<ParticleCollisionEvent>();
                        list.Add(new ParticleCollisionEvent { m_Intersection = new Vector3(hit.point.x, hit.point.y, p.position.z), m_Normal = hit.normal, m_Velocity = p.velocity, m_Collider = hit.collider });
                        // A hit always removes the particle here, while Unity's collision module
                        // by default bounces it and keeps its lifetime.
                        s.particles.RemoveAt(i);
                        continue;
                    }
                }
                p.position += (Vector3)step;
                s.particles[i] = p;
            }
            if (!s.emitting && s.particles.Count == 0) s.playing = false;
            if (s.events.Count == 0) return;
            // Unity's "Send Collision Messages": one message per object hit in this step, to both sides.
            foreach (GameObject other in new List<GameObject>(s.events.Keys))
            {
                if (other == null) continue;
                // These go out whenever collision is on, while Unity needs sendCollisionMessages,
                // which is off by default.
                foreach (MonoBehaviour mb in other.GetComponents<MonoBehaviour>()) if (mb) Engine.Call(mb, "OnParticleCollision", gameObject);
                if (destroyed) return;
                foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>()) if (mb) Engine.Call(mb, "OnParticleCollision", other);
            }
        }

        public struct Particle
        {
            public Vector3 position, velocity;
            public float remainingLifetime;
        }

        [Serializable]
        public struct MinMaxCurve
        {
            public float constantMax;
            public MinMaxCurve(float constant) { constantMax = constant; }
            /// <summary>
            /// This always returns the constant, so all particles share one speed and lifetime,
            /// while a Unity MinMaxCurve can also use curves or random ranges.
            /// </summary>
            internal float Sample() { return constantMax; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve startSpeed { get { return ps.m_StartSpeed; } set { ps.m_StartSpeed = value; } }
            public MinMaxCurve startLifetime { get { return ps.m_StartLifetime; } set { ps.m_StartLifetime = value; } }
            public MinMaxCurve gravityModifier { get { return ps.m_GravityModifier; } set { ps.m_GravityModifier = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return ps.m_Space; } set { ps.m_Space = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve rateOverTime { get { return ps.m_RateOverTime; } set { ps.m_RateOverTime = value; } }
        }

        public struct CollisionModule
        {
            readonly ParticleSystem ps;
            internal CollisionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.m_CollisionEnabled; } set { ps.m_CollisionEnabled = value; } }
            public LayerMask collidesWith { get { return ps.m_CollidesWith; } set { ps.m_CollidesWith = value; } }
        }
    }
}
