using System.Collections.Generic;
using Egg;
using Egg.AnimatorUtilities;
using Egg.CameraSystem;
using Egg.Characters;
using Egg.Characters.MegaChicken;
using Egg.Characters.Objects;
using Egg.Characters.Punker;
using Egg.Helpers;
using Egg.Puke;
using Puke;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// Level02's enemies, bullets and bosses, added to the shared level layout, whose goal moves to
    /// the end of a longer run: a patrolling enemy before the pit, a jumping spider chick and a
    /// flying chick after it, an egg shooter, the punker guy and the mega chicken's legs. An
    /// ability egg behind the start gives fire puke, which burns the patrolling enemy; one where a
    /// short hop over the pit lands (fire puke burns an egg too) gives rainbow puke, which beats
    /// the enemies it touches.
    /// </summary>
    public static class EnemyLevel
    {
        public static readonly Vector2 FireAt = new Vector2(-3.3f, 0f), RainbowAt = new Vector2(14.5f, 0f), EnemyAt = new Vector2(4f, 0f), SpiderAt = new Vector2(18f, 0f), ChickAt = new Vector2(30f, 1f),
            ShooterAt = new Vector2(58f, 4f), PunkerAt = new Vector2(76f, 0f), LegsAt = new Vector2(110f, 0f), GoalAt = new Vector2(150f, 0f);
        public const float PatrolFrom = 2f, PatrolTo = 5f, ShooterTriggerFrom = 44f, LeftTrapButtonAt = 98f, RightTrapButtonAt = 122f, ArenaExitAt = 128f;
        /// <summary>The legs' lanes, from the legs' centre; the left leg is caught in the second, the right one in the fourth.</summary>
        public static readonly float[] Lanes = { -8f, -4f, 0f, 4f, 8f };

        public static void Build()
        {
            LevelScenes.Box("Ground 3", new Vector2(40f, -2f), new Vector2(160f, 0f), LevelScenes.GroundLayer);
            GameObject.Find("Goal").transform.position = GoalAt;
            PukeLevel.AbilityEgg("Fire egg", FireAt, PukeType.Fire);
            PukeLevel.AbilityEgg("Rainbow egg", RainbowAt, PukeType.Rainbow);

            Enemy enemy = Enemy<Enemy>("Enemy", EnemyAt);
            enemy.moveSpeed = 2f;
            enemy.maxLeftPatrollPoint = PropsLevel.Point("PatrolLeft", null, new Vector2(PatrolFrom, 0f));
            enemy.maxRightPatrollPoint = PropsLevel.Point("PatrolRight", null, new Vector2(PatrolTo, 0f));

            SpiderChick spider = Enemy<SpiderChick>("SpiderChick", SpiderAt);
            spider.isJumping = true;
            spider.jumpHeight = 3f;

            FlyingChick();
            EggShooter();
            PunkerGuy();
            MegaChickenLegs();
        }

        /// <summary>
        /// An enemy standing at its position: a body box for its rays and for the player's body to
        /// touch, the animator its states are set on; dead, it goes after its death clip.
        /// </summary>
        private static T Enemy<T>(string name, Vector2 at) where T : Enemy
        {
            T enemy = Body<T>(name, at);
            enemy.id = CharacterID.EggShooter;
            enemy.killDisableTimer = 1f;
            enemy.gameObject.AddComponent<Animator>();
            return enemy;
        }

        /// <summary>
        /// An enemy's body at its position: a 1 by 1 box on its feet whose rays find the ground,
        /// and the SuperPrefabLoader that starts it, as on the character prefab (the legs start
        /// themselves in Awake).
        /// </summary>
        internal static T Body<T>(string name, Vector2 at) where T : Enemy
        {
            T enemy = Make.Add<T>(name);
            if (!(enemy is MegaChickenLegs)) enemy.gameObject.AddComponent<SuperPrefabLoader>();
            enemy.transform.position = at;
            enemy.GetComponent<Controller2D>().collisionMask = 1 << LevelScenes.GroundLayer;
            BoxCollider2D box = enemy.GetComponent<BoxCollider2D>();
            box.size = new Vector2(1f, 1f);
            box.offset = new Vector2(0f, 0.5f);
            return enemy;
        }

        /// <summary>A flying chick going up and down a two-point path.</summary>
        private static void FlyingChick()
        {
            PatrolPath path = PropsLevel.Path("ChickPath", false, new Vector2(ChickAt.x, 1f), new Vector2(ChickAt.x, 5f));
            FlyingChick chick = Enemy<FlyingChick>("FlyingChick", ChickAt);
            chick.GetComponent<Patroller>().path = path;
            chick.GetComponent<Patroller>().moveSpeed = 2f;
        }

        /// <summary>
        /// The egg shooter perched on the right fires its egg when the player comes near: the egg
        /// flies down to the left across the player's way, breaking on the player or the ground.
        /// </summary>
        private static void EggShooter()
        {
            GameObject go = Make.Object("EggShooterBullet");
            go.transform.position = ShooterAt;
            go.transform.rotation = Quaternion.Euler(0f, 0f, 200f);
            CircleCollider2D round = go.AddComponent<CircleCollider2D>();
            round.isTrigger = true;
            round.radius = 0.3f;
            go.AddComponent<Animator>();
            EggShooterBullet egg = go.AddComponent<EggShooterBullet>();
            egg.collisionMask = (1 << LevelScenes.GroundLayer) | (1 << LevelScenes.PlayerBodyLayer);
            egg.speed = 8f;
            go.SetActive(false);
            var trigger = Make.Add<BoxCollider2D>("EggShooter");
            trigger.isTrigger = true;
            trigger.size = new Vector2(4f, 4f);
            trigger.transform.position = new Vector2(ShooterTriggerFrom + 2f, 2f);
            trigger.gameObject.AddComponent<PlayerTrigger>().OnPlayerEnter.AddPersistentListener(egg.gameObject, "SetActive", true);
        }

        /// <summary>
        /// The punker guy waits for the player to come near, shows his lives and headbangs three
        /// times, then stands stuck: only then can the player land on his body. The sawblade on his
        /// head kills; his body, bent over from in front of the sawblade to his back, bounces the
        /// player who runs into it while he is stuck off stunned, back and up clear of the sawblade.
        /// Between attacks he walks a patrol.
        /// </summary>
        private static void PunkerGuy()
        {
            PunkerGuy punker = Enemy<PunkerGuy>("PunkerGuy", PunkerAt);
            punker.moveSpeed = 2f;
            punker.isHeadbangAttackOnActivate = true;
            punker.stuckDuration = 2f;
            punker.bounceOffJumpDistance = new Vector2(8f, 3f);
            punker.GetComponent<BoxCollider2D>().size = new Vector2(1.5f, 2.5f);
            punker.GetComponent<BoxCollider2D>().offset = new Vector2(0f, 1.25f);
            punker.spriteMask = Make.Object("SpriteMask", punker.transform);
            punker.splinePrefab = Make.Prefab("JumpSpline").AddComponent<Spline>();
            punker.maxLeftPatrollPoint = PropsLevel.Point("PunkerPatrolLeft", null, PunkerAt - new Vector2(6f, 0f));
            punker.maxRightPatrollPoint = PropsLevel.Point("PunkerPatrolRight", null, PunkerAt + new Vector2(6f, 0f));
            punker.gameObject.AddComponent<TriggerByPlayerDistance>().Distance = new Vector2(12f, 6f);

            Animator animator = punker.GetComponent<Animator>();
            punker.gameObject.AddComponent<AnimatorEventSender>();
            punker.gameObject.AddComponent<PunkerGuyAnimator>().sawblade = Make.Add<Animator>("SawbladeGraphics", punker.transform);
            animator.AddState("Idle", 1f, true);
            LevelScenes.State(animator, "Headbang", 0.5f, 0.5f, CharacterAnimatorEvent.PunkerGuyHeadbangAttackComplete);
            LevelScenes.State(animator, "Headbang_stuck", 0.2f, 0.2f, CharacterAnimatorEvent.PunkerGuyStuck);
            LevelScenes.State(animator, "Unstuck", 0.3f, 0.3f, CharacterAnimatorEvent.PunkerGuyUnstuck);
            LevelScenes.State(animator, "GetHit", 0.5f, 0.5f, CharacterAnimatorEvent.PunkerGuyHeadbangGetHitComplete);

            SubCollider(punker, PunkerGuySubCollider.ColliderType.Body, new Vector2(-0.5f, 1.1f), new Vector2(2.6f, 2.2f));
            SubCollider(punker, PunkerGuySubCollider.ColliderType.Sawblade, new Vector2(-1f, 2.2f), new Vector2(0.8f, 0.8f));
        }

        /// <summary>A trigger box on the punker that hands the player's body touching it to him.</summary>
        private static void SubCollider(PunkerGuy punker, PunkerGuySubCollider.ColliderType type, Vector2 offset, Vector2 size)
        {
            BoxCollider2D box = Make.Add<BoxCollider2D>(type.ToString(), punker.transform);
            box.isTrigger = true;
            box.offset = offset;
            box.size = size;
            box.gameObject.AddComponent<PunkerGuySubCollider>().colliderType = type;
        }

        /// <summary>
        /// The mega chicken's legs stomp the lanes of the arena once the player comes in, while the
        /// camera holds on it. A button on each side closes that side's trap: pressed while a leg
        /// stands in the trap's lane, it catches the leg. With both legs caught the arena's exit
        /// opens.
        /// </summary>
        private static void MegaChickenLegs()
        {
            MegaChickenLegs legs = Enemy<MegaChickenLegs>("MegaChickenLegs", LegsAt);
            legs.lanes = new List<float>(Lanes);
            // The chicken's body is far above the arena: its box touches nothing.
            legs.GetComponent<BoxCollider2D>().enabled = false;
            legs.gameObject.AddComponent<TriggerByPlayerDistance>().Distance = new Vector2(10f, 6f);
            legs.cameraZone = Make.Add<CameraZone>("CameraZone");
            legs.cameraZone.transform.position = LegsAt + new Vector2(0f, 5f);
            legs.cameraZone.size = new Vector2(36f, 18f);
            legs.objectsToDisableOnComplete = new List<GameObject> { LevelScenes.Box("ArenaExit", new Vector2(ArenaExitAt, 0f), new Vector2(ArenaExitAt + 1f, 12f), LevelScenes.GroundLayer).gameObject };
            legs.leftLeg = Leg("LeftLeg", legs);
            legs.rightLeg = Leg("RightLeg", legs);
            legs.trapTriggerLeft = TrapButton("LeftTrapButton", LeftTrapButtonAt, legs, true, out legs.trapLeft);
            legs.trapTriggerRight = TrapButton("RightTrapButton", RightTrapButtonAt, legs, false, out legs.trapRight);
        }

        /// <summary>
        /// A leg, hidden until it warns of its stomp: its foot kills while it comes down, then it
        /// stands as ground until it goes up again.
        /// </summary>
        private static Leg Leg(string name, MegaChickenLegs legs)
        {
            Leg leg = Make.Add<Leg>(name, legs.transform);
            Animator animator = leg.GetComponent<Animator>();
            leg.gameObject.AddComponent<AnimatorEventSender>().target = leg.gameObject;
            animator.AddState("Up", 0f);
            LevelScenes.State(animator, "Stomp_start", 0.3f, 0.3f, CharacterAnimatorEvent.MegaChickenLegAttackComplete);
            LevelScenes.State(animator, "Stomp_end", 0.3f, 0.3f, CharacterAnimatorEvent.MegaChickenLegRetrieve);
            LevelScenes.State(animator, "Stuck", 0.5f, 0.5f, CharacterAnimatorEvent.MegaChickenLegStuckComplete);
            leg.warning = Make.Add<Animator>("Warning", leg.transform);
            leg.layerOrder = leg.gameObject.AddComponent<ManualSortingLayerOrder>();

            BoxCollider2D terrain = Make.Add<BoxCollider2D>("DummyTerrain", leg.transform);
            terrain.gameObject.layer = LevelScenes.GroundLayer;
            terrain.size = new Vector2(2f, 3f);
            terrain.offset = new Vector2(0f, 1.5f);
            terrain.gameObject.AddComponent<WorldPukeParent>();
            leg.dummyTerrain = terrain.gameObject;

            leg.footCollider = Make.Add<BoxCollider2D>("Foot", leg.transform);
            leg.footCollider.isTrigger = true;
            leg.footCollider.size = new Vector2(2f, 3f);
            leg.footCollider.offset = new Vector2(0f, 1.5f);
            leg.footCollider.gameObject.AddComponent<FootCollider>();
            leg.gameObject.SetActive(false);
            return leg;
        }

        /// <summary>A button on the ground; its trap is the animator under it, which its press flips shut.</summary>
        private static NumberedButton TrapButton(string name, float x, MegaChickenLegs legs, bool isLeft, out Animator trap)
        {
            BoxCollider2D box = Make.Add<BoxCollider2D>(name);
            box.isTrigger = true;
            box.size = new Vector2(0.6f, 0.5f);
            box.offset = new Vector2(0f, 0.25f);
            box.transform.position = new Vector2(x, 0f);
            NumberedButton button = box.gameObject.AddComponent<NumberedButton>();
            button.OnActivate.AddPersistentListener(legs, "TrapClosed", isLeft);
            trap = Make.Add<Animator>("Trap", button.transform);
            trap.AddState("Open", 0f);
            trap.AddState("Closed", 0f);
            trap.AddTransition("FlipOn", "Closed");
            trap.AddTransition("FlipOff", "Open");
            return button;
        }
    }
}
