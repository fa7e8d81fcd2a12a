using Egg.Characters;
using Egg.Puke;
using Egg.World;
using Puke;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// Level01's puke: the level's ground and wall, a ledge and a step under the world puke parent
    /// (puke stains them), a puke pool in the pit that the player can fill and swim in,
    /// puke-triggered props before the pit (a bucket, a blob that dissolves, a switch), an
    /// ability egg on a perch over the way, which the first jump lands on and which gives sticky
    /// puke, and one on the ledge, which gives the rocket. Built after the shared layout.
    /// </summary>
    public static class PukeLevel
    {
        /// <summary>Past the pit: a ledge above head height (sticky puke holds the player under it) with the rocket egg on it, reached from a step to its right.</summary>
        public static readonly Vector2 LedgeFrom = new Vector2(15f, 5f), LedgeTo = new Vector2(18f, 5.5f), StepFrom = new Vector2(19f, 2.5f), StepTo = new Vector2(22f, 3f), AbilityAt = new Vector2(17.5f, 5.5f);
        /// <summary>On a perch above head height, where a jump from the start comes down.</summary>
        public static readonly Vector2 StickyAt = new Vector2(4f, 2.2f);
        public const float PoolDepth = 2f;

        public static void Build()
        {
            Transform world = Make.Add<WorldPukeParent>("World").transform;
            foreach (string name in new[] { "Wall", "Ground", "Ground 2" }) GameObject.Find(name).transform.SetParent(world);
            LevelScenes.Box("Ledge", LedgeFrom, LedgeTo, LevelScenes.GroundLayer, false, world);
            LevelScenes.Box("Step", StepFrom, StepTo, LevelScenes.GroundLayer, false, world);
            LevelScenes.Box("Perch", StickyAt + new Vector2(-0.7f, -0.5f), StickyAt + new Vector2(0.7f, 0f), LevelScenes.GroundLayer, false, world);

            Pool();

            Prop<PukeToActivate>("Puke bucket", 7.4f);
            Prop<PukeToDisappear>("Puke blob", 8.3f).pukeToDisappear = 1;
            PukeTrigger pukeSwitch = Prop<PukeTrigger>("Puke switch", 10.2f);
            Animator lamp = pukeSwitch.gameObject.AddComponent<Animator>();
            lamp.AddState("Off", 1f, true);
            lamp.AddState("On", 1f, true);
            pukeSwitch.onPukeCollide.AddPersistentListener(lamp, "SetTrigger", "On");

            AbilityEgg("Sticky egg", StickyAt, PukeType.Sticky);
            AbilityEgg("Rocket egg", AbilityAt, PukeType.Rocket).pukeDuration = 3f;
        }

        /// <summary>
        /// The pit's pool, from the bottom of the grounds (2 below) up to the ground: puke fills it
        /// through a catcher that is always there; from one unit of puke up its surface carries
        /// the player and its trigger lets the player swim (or bounce, when sticky).
        /// </summary>
        private static void Pool()
        {
            float half = (LevelScenes.PitTo - LevelScenes.PitFrom) * 0.5f;
            DynamicPukePool pool = Make.Add<DynamicPukePool>("Puke pool");
            pool.transform.position = new Vector2(LevelScenes.PitFrom + half, -PoolDepth);
            pool.topLeft = Corner(pool, "topLeft", -half, PoolDepth);
            pool.topRight = Corner(pool, "topRight", half, PoolDepth);
            pool.bottomRight = Corner(pool, "bottomRight", half, 0f);
            pool.bottomLeft = Corner(pool, "bottomLeft", -half, 0f);
            pool.pukePerUnit = 5f;

            PolygonCollider2D trigger = pool.gameObject.AddComponent<PolygonCollider2D>();
            trigger.isTrigger = true;
            pool.gameObject.AddComponent<PoolSwimTrigger>();
            PolygonCollider2D surface = Make.Add<PolygonCollider2D>("Surface", pool.transform);
            surface.gameObject.layer = LevelScenes.GroundLayer;
            pool.physsicsCollider = surface;
            pool.colliders = new[]
            {
                new DynamicPukePool.ColliderConfig { collider = surface, minActivationHeight = 1f },
                new DynamicPukePool.ColliderConfig { collider = trigger, topOffsett = 0.3f, minActivationHeight = 1f },
                new DynamicPukePool.ColliderConfig { collider = Make.Add<PolygonCollider2D>("Puke catcher", pool.transform), minimumFillColliderValue = 1f },
            };
        }

        private static Transform Corner(DynamicPukePool pool, string name, float x, float y)
        {
            Transform corner = Make.Object(name, pool.transform).transform;
            corner.localPosition = new Vector2(x, y);
            return corner;
        }

        /// <summary>A low box on the ground at x, which the player runs through and puke lands on.</summary>
        private static T Prop<T>(string name, float x) where T : PukeTrigger
        {
            T prop = Make.Add<T>(name);
            prop.transform.position = new Vector2(x, 0.2f);
            prop.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.4f);
            return prop;
        }

        /// <summary>An egg that does not walk; landed on, it cracks and gives the player its puke (the rocket for its duration).</summary>
        internal static AbilityEnemy AbilityEgg(string name, Vector2 at, PukeType type)
        {
            AbilityEnemy egg = EnemyLevel.Body<AbilityEnemy>(name, at);
            egg.isPatrolling = false;
            egg.killDisableTimer = 4f;
            egg.pukeTypeTarget = type;
            Animator animator = Make.Add<Animator>("Graphics", egg.transform);
            foreach (string state in new[] { "Idle", "Death", "Crack" }) animator.AddState(state, 1f, state == "Idle");
            return egg;
        }
    }
}
