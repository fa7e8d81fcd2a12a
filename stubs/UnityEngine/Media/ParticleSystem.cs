// Stand-in for the Unity engine: ParticleSystem, its modules and particles, simulated in 2D each fixed step with collisions against the 2D colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }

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
        static readonly Vector2 gravity = new Vector2(0f, -9.81f);

        static ParticleSystem()
        {
            Engine.OnFixedStep += () => { foreach (ParticleSystem ps in live.ToArray()) if (!ps.destroyed && ps.gameObject.activeInHierarchy) ps.Simulate(Time.fixedDeltaTime); };
            Engine.OnReset += live.Clear;
        }

        ParticleSystem() { live.Add(this); }
        internal override void EngineRemoved() { live.Remove(this); }

        // Settings, written through the module structs.
        MinMaxCurve m_StartSpeed = 5f, m_StartLifetime = 5f, m_GravityModifier = 0f, m_RateOverTime = 10f;
        MinMaxGradient m_StartColor = Color.white;
        bool m_Loop = true, m_EmissionEnabled = true, m_CollisionEnabled;
        float m_Duration = 5f;
        ParticleSystemSimulationSpace m_Space = ParticleSystemSimulationSpace.Local;
        int m_MaxParticles = 1000;
        LayerMask m_CollidesWith = -1;

        // Runtime state; a clone made by Instantiate gets a fresh one (it starts stopped and empty).
        internal sealed class State
        {
            internal int owner;
            internal bool playing, emitting, paused, hasLast;
            internal float time, pending;
            internal Vector3 last;
            internal readonly List<Particle> particles = new List<Particle>();
            internal readonly Dictionary<GameObject, List<ParticleCollisionEvent>> events = new Dictionary<GameObject, List<ParticleCollisionEvent>>();
        }
        [NonSerialized] State m_State;
        internal State state { get { if (m_State == null || m_State.owner != GetInstanceID()) m_State = new State { owner = GetInstanceID() }; return m_State; } }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public CollisionModule collision { get { return new CollisionModule(this); } }

        public bool isPlaying { get { return state.playing && !state.paused; } }
        public bool isEmitting { get { return state.playing && state.emitting && !state.paused; } }
        public bool isPaused { get { return state.paused; } }
        public bool isStopped { get { return !state.playing && !state.paused; } }
        public int particleCount { get { return state.particles.Count; } }

        ParticleSystem[] Family(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                State s = ps.state;
                if (s.paused && s.playing) { s.paused = false; continue; }
                s.paused = false;
                if (s.playing && s.emitting) continue;
                s.playing = s.emitting = true;
                s.time = s.pending = 0f;
            }
        }

        /// <summary>Stops emitting; the live particles fly on until they die (isPlaying stays true until then).</summary>
        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                State s = ps.state;
                s.emitting = s.paused = false;
                if (s.particles.Count == 0) s.playing = false;
            }
        }

        public void Pause(bool withChildren = true) { foreach (ParticleSystem ps in Family(withChildren)) ps.state.paused = true; }

        public void Clear(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Family(withChildren))
            {
                ps.state.particles.Clear();
                if (!ps.state.emitting) ps.state.playing = false;
            }
        }

        public void Emit(int count)
        {
            State s = state;
            Vector3 origin = transform.position;
            Vector3 dir = transform.TransformVector(Vector3.right);
            dir = dir.sqrMagnitude > 1e-12f ? dir.normalized : Vector3.right;
            for (int i = 0; i < count && s.particles.Count < m_MaxParticles; i++)
            {
                float life = m_StartLifetime.Sample();
                s.particles.Add(new Particle { position = origin, velocity = dir * m_StartSpeed.Sample(), startLifetime = life, remainingLifetime = life, startColor = m_StartColor.color });
            }
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, state.particles.Count);
            state.particles.CopyTo(0, particles, 0, n);
            return n;
        }

        void Simulate(float dt)
        {
            State s = state;
            s.events.Clear();
            if (s.paused) return;
            Vector3 origin = transform.position;
            if (m_Space == ParticleSystemSimulationSpace.Local && s.hasLast && origin != s.last)
            {
                Vector3 moved = origin - s.last;
                for (int i = 0; i < s.particles.Count; i++) { Particle p = s.particles[i]; p.position += moved; s.particles[i] = p; }
            }
            s.last = origin;
            s.hasLast = true;
            if (s.playing && s.emitting)
            {
                if (!m_Loop && s.time >= m_Duration) s.emitting = false;
                else if (m_EmissionEnabled)
                {
                    s.pending += Math.Max(0f, m_RateOverTime.Sample()) * dt;
                    int n = (int)s.pending;
                    s.pending -= n;
                    Emit(n);
                }
                s.time += dt;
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
                foreach (MonoBehaviour mb in other.GetComponents<MonoBehaviour>()) if (mb) Engine.Call(mb, "OnParticleCollision", gameObject);
                if (destroyed) return;
                foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>()) if (mb) Engine.Call(mb, "OnParticleCollision", other);
            }
        }

        public struct Particle
        {
            public Vector3 position, velocity;
            public float startLifetime, remainingLifetime;
            public Color32 startColor;
        }

        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
            public float constant { get { return constantMax; } set { constantMax = value; } }
            internal float Sample() { return mode == ParticleSystemCurveMode.TwoConstants ? Random.Range(constantMin, constantMax) : constantMax; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxCurve startSpeed { get { return ps.m_StartSpeed; } set { ps.m_StartSpeed = value; } }
            public MinMaxCurve startLifetime { get { return ps.m_StartLifetime; } set { ps.m_StartLifetime = value; } }
            public MinMaxCurve gravityModifier { get { return ps.m_GravityModifier; } set { ps.m_GravityModifier = value; } }
            public MinMaxGradient startColor { get { return ps.m_StartColor; } set { ps.m_StartColor = value; } }
            public bool loop { get { return ps.m_Loop; } set { ps.m_Loop = value; } }
            public float duration { get { return ps.m_Duration; } set { ps.m_Duration = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return ps.m_Space; } set { ps.m_Space = value; } }
            public int maxParticles { get { return ps.m_MaxParticles; } set { ps.m_MaxParticles = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.m_EmissionEnabled; } set { ps.m_EmissionEnabled = value; } }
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
