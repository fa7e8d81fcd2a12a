using System.Reflection;
using Egg;
using Egg.Puke;
using Egg.Puzzles;
using Egg.UI.Game;
using Egg.World;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// Level03's pickups, props and puzzles, added to the shared level layout, whose goal moves to
    /// the end of a longer run. The pickups lie on the run (the super secret behind the start,
    /// left of it, and a row of coins past the pit, which with the layout's coin makes fifty);
    /// then the props, each in its own bay, stand in the run's way to the goal: a trampoline that
    /// throws the player into a sticky pool, a grip point, patrolling platforms, an elevator,
    /// numbered buttons and their door, dimension platforms, a disappearing bridge, a float
    /// puzzle with its gate, an ability egg on a perch that gives sticky puke, and a tall block
    /// that sinks while a sticky player holds it, so he can run over it.
    /// </summary>
    public static class PropsLevel
    {
        public static readonly Vector2[] EggsAt = { new Vector2(2f, 0.3f), new Vector2(4.5f, 0.3f), new Vector2(18f, 0.3f) };
        public static readonly Vector2 SecretAt = new Vector2(-3f, 0.3f), StickyAt = new Vector2(134f, 2.2f), GoalAt = new Vector2(146f, 0f);
        /// <summary>The row of coins past the pit: 49, half a unit apart.</summary>
        public const int RowCoins = 49;
        public const float RowFrom = 16f, RowStep = 0.5f;
        private const int Ground = LevelScenes.GroundLayer;

        public static void Build()
        {
            LevelScenes.Box("Props Ground", new Vector2(40f, -2f), new Vector2(155f, 0f), Ground);
            GameObject.Find("Goal").transform.position = GoalAt;
            Transform row = Make.Object("Coins").transform;
            for (int i = 0; i < RowCoins; i++) LevelScenes.Coin(new Vector2(RowFrom + RowStep * i, 0.3f), row);
            for (int i = 0; i < EggsAt.Length; i++) GoldenEgg(i, EggsAt[i]);
            SuperSecret();

            Trampoline trampoline = LevelScenes.Box("Trampoline", new Vector2(42.5f, 0f), new Vector2(43.5f, 0.5f), 0, true).gameObject.AddComponent<Trampoline>();
            trampoline.launchPosPoint = Point("LaunchPos", trampoline.transform, new Vector2(43f, 0.5f));
            trampoline.jumpDistance = new Vector2(3f, 5f);

            StickyPool(new Vector2(46.5f, 0f));

            GripPoint grip = LevelScenes.Box("GripPoint", new Vector2(53.75f, 4f), new Vector2(54.25f, 4.5f), 0, true).gameObject.AddComponent<GripPoint>();
            grip.gripPosPoint = Point("GripPos", grip.transform, new Vector2(54f, 4.25f));

            Platform(Path("Loop Path", true, new Vector2(60f, 3f), new Vector2(64f, 3f), new Vector2(62f, 6f)), "Loop Platform");
            Platform(Path("Patrol Path", false, new Vector2(67f, 2.5f), new Vector2(71f, 2.5f)), "Moving Platform");
            Patroller oneshot = Platform(Path("Oneshot Path", false, new Vector2(75f, 2.5f), new Vector2(79f, 2.5f)), "Oneshot Platform");
            oneshot.oneshot = true;
            oneshot.gameObject.AddComponent<TriggerByPlayerDistance>().Distance = new Vector2(2f, 3f);

            PatrolPath shaft = Path("Elevator Path", false, new Vector2(86f, 0f), new Vector2(86f, 6f));
            PathStepper elevator = Solid("Elevator", shaft.transform, new Vector2(2f, 0.5f)).gameObject.AddComponent<PathStepper>();
            elevator.transform.position = shaft.pathPoints[0].position;
            elevator.path = shaft;
            elevator.moveSpeed = 6f;
            LevelScenes.Box("Elevator Call", new Vector2(83.5f, 0f), new Vector2(84.5f, 1f), 0, true).gameObject.AddComponent<PlayerTrigger>()
                .OnPlayerEnter.AddPersistentListener(elevator, "SetTarget", 1f);

            NumberedButton button = null;
            for (int i = 1; i <= 3; i++)
            {
                NumberedButton earlier = button;
                button = LevelScenes.Box("Button " + i, new Vector2(86.5f + 2f * i, 0f), new Vector2(87.5f + 2f * i, 0.3f), 0, true).gameObject.AddComponent<NumberedButton>();
                button.earlierBlock = earlier;
            }
            button.OnActivate.AddPersistentListener(LevelScenes.Box("Button Door", new Vector2(94f, 0f), new Vector2(94.5f, 4f), Ground).gameObject, "SetActive", false);

            DimensionGroup();

            DisappearingBridge bridge = Make.Add<DisappearingBridge>("Disappearing Bridge");
            bridge.enabled = false;
            bridge.disappearTime = 0.3f;
            for (int i = 0; i < 4; i++) Solid("Bit " + i, bridge.transform, new Vector2(1f, 0.5f)).transform.position = new Vector2(115.5f + i, 2.5f);
            LevelScenes.Box("Bridge Trigger", new Vector2(113.5f, 0f), new Vector2(114.5f, 1f), 0, true).gameObject.AddComponent<PlayerTrigger>()
                .OnPlayerEnter.AddPersistentListener(bridge, "set_enabled", true);

            FloatPuzzle();
            LevelScenes.Box("Perch", StickyAt + new Vector2(-0.7f, -0.5f), StickyAt + new Vector2(0.7f, 0f), Ground);
            PukeLevel.AbilityEgg("Sticky egg", StickyAt, PukeType.Sticky);
            AttachedBlock();
        }

        /// <summary>A golden egg: each of its pieces flies out when it is picked and fills a piece of egg eggIndex as it lands.</summary>
        private static void GoldenEgg(int index, Vector2 at)
        {
            GoldenEggPickup egg = LevelScenes.Box("Golden Egg " + index, at - new Vector2(0.4f, 0f), at + new Vector2(0.4f, 0.8f), 0, true).gameObject.AddComponent<GoldenEggPickup>();
            egg.eggIndex = index;
            egg.gameObject.AddComponent<Animation>().clip = new AnimationClip { name = "Spin", length = 1f, isLooping = true };
            for (int i = 0; i < GoldenEggUI.MAX_PIECES; i++) Make.Add<BodypartLauncher>("Piece " + i, egg.transform);
        }

        /// <summary>The super secret, whose graphics the SuperPrefabLoader on it puts in place of their placeholder.</summary>
        private static void SuperSecret()
        {
            BoxCollider2D secret = LevelScenes.Box("SuperSecret", SecretAt - new Vector2(0.3f, 0f), SecretAt + new Vector2(0.3f, 0.6f), 0, true);
            secret.gameObject.AddComponent<SuperSecretPickup>();
            SuperPrefabLoader loader = secret.gameObject.AddComponent<SuperPrefabLoader>();
            loader.data.Add(new SuperPrefabLoader.SuperPrefabData { sceneObject = Point("Graphics", secret.transform, SecretAt).gameObject, prefab = Make.Prefab("SecretGraphics") });
        }

        /// <summary>A half-full sticky pool with a bounce trigger over its surface.</summary>
        private static void StickyPool(Vector2 at)
        {
            DynamicPukePool pool = Make.Add<DynamicPukePool>("Sticky Pool");
            pool.transform.position = at;
            pool.bottomLeft = Point("BottomLeft", pool.transform, at + new Vector2(-1.5f, 0f));
            pool.bottomRight = Point("BottomRight", pool.transform, at + new Vector2(1.5f, 0f));
            pool.topLeft = Point("TopLeft", pool.transform, at + new Vector2(-1.5f, 1f));
            pool.topRight = Point("TopRight", pool.transform, at + new Vector2(1.5f, 1f));
            typeof(DynamicPukePool).GetField("_type", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pool, PukeType.Sticky);
            pool.FillValue = 0.5f;
            BoxCollider2D bounce = Make.Add<BoxCollider2D>("BounceTrigger", pool.transform);
            bounce.isTrigger = true;
            bounce.size = new Vector2(3f, 1f);
            bounce.offset = new Vector2(0f, 0.5f);
            bounce.gameObject.AddComponent<BounceTrigger>();
        }

        /// <summary>
        /// Near the dimension shifter its platforms start switching, and the group starts its other
        /// member, a platform far away, with it.
        /// </summary>
        private static void DimensionGroup()
        {
            GroupTrigger group = Make.Add<GroupTrigger>("Dimension Group");
            DimensionShifting shifter = Make.Add<DimensionShifting>("Dimension Shifter", group.transform);
            shifter.transform.position = new Vector2(100f, 0f);
            shifter.GetComponent<TriggerByPlayerDistance>().Distance = new Vector2(2f, 3f);
            shifter.appearTime = 1f;
            shifter.overlapTime = 0.5f;
            for (int i = 0; i < 3; i++)
            {
                BoxCollider2D platform = Solid("Dimension Platform " + i, shifter.transform, new Vector2(1.5f, 0.5f));
                platform.transform.position = new Vector2(102f + 2f * i, 2.5f + i);
                shifter.ShiftingObjects.Add(platform.gameObject);
            }
            PatrolPath path = Path("Group Path", false, new Vector2(108f, 4.5f), new Vector2(111f, 4.5f));
            path.transform.SetParent(group.transform, false);
            Platform(path, "Group Platform").gameObject.AddComponent<TriggerByPlayerDistance>().Distance = new Vector2(0.5f, 0.5f);
        }

        /// <summary>
        /// The switch lies at the foot of the gate and on past it: a player waiting at the gate
        /// stands on it and pulls the gravity float up, which lifts the float lift along its path;
        /// the float trigger shuts the gate while the float is below the top, so it opens once the
        /// float has come to rest there and shuts again behind the player once he has left the
        /// switch.
        /// </summary>
        private static void FloatPuzzle()
        {
            GravityFloat gravity = Make.Add<GravityFloat>("Gravity Float");
            gravity.maxValue = 1f;
            gravity.deactivatedGravity = 1f;
            PlayerTrigger floatSwitch = LevelScenes.Box("Float Switch", new Vector2(123f, 0f), new Vector2(127f, 1f), 0, true).gameObject.AddComponent<PlayerTrigger>();
            floatSwitch.OnPlayerEnter.AddPersistentListener(gravity, "SetDirection", true);
            floatSwitch.OnPlayerExit.AddPersistentListener(gravity, "SetDirection", false);

            Patroller lift = Platform(Path("Float Path", false, new Vector2(129.5f, 2.5f), new Vector2(129.5f, 6.5f)), "Float Lift");
            lift.active = false;
            gravity.OnValueUpdated.AddPersistentListener(lift, "SetPosition");

            FloatUpdateTrigger atTop = Make.Add<FloatUpdateTrigger>("Float Trigger");
            atTop.mode = FloatUpdateTrigger.Mode.Less;
            atTop.value = gravity.maxValue;
            gravity.OnValueUpdated.AddPersistentListener(atTop, "UpdateValue");
            atTop.Result.AddPersistentListener(LevelScenes.Box("Float Gate", new Vector2(125f, 0f), new Vector2(125.5f, 4f), Ground).gameObject, "SetActive");
        }

        /// <summary>
        /// A block taller than a jump across the way, moving its riders as the game's moving objects
        /// do: while a sticky player holds its side, it sinks into the ground with him, on past his
        /// feet, so he runs onto its top, and it rises back with him when he no longer holds it.
        /// </summary>
        private static void AttachedBlock()
        {
            BoxCollider2D block = LevelScenes.Box("Sticky Block", new Vector2(140f, 0f), new Vector2(141f, 6f), Ground);
            block.gameObject.AddComponent<MovingGameObject>();
            MoveWhenAttached mover = block.gameObject.AddComponent<MoveWhenAttached>();
            mover.playerAttached = block.gameObject.AddComponent<PlayerAttachedChecker>();
            mover.duration = 1f;
            mover.startPoint = Point("Block Start", null, block.transform.position).gameObject;
            mover.endPoint = Point("Block End", null, block.transform.position + new Vector3(0f, -6f)).gameObject;
        }

        internal static PatrolPath Path(string name, bool loop, params Vector2[] points)
        {
            PatrolPath path = Make.Add<PatrolPath>(name);
            path.loop = loop;
            for (int i = 0; i < points.Length; i++) path.pathPoints.Add(Point("Point " + i, path.transform, points[i]));
            return path;
        }

        /// <summary>A platform patrolling its path at 4 units a second, its top at its position.</summary>
        private static Patroller Platform(PatrolPath path, string name)
        {
            Patroller platform = Solid(name, path.transform, new Vector2(2f, 0.5f)).gameObject.AddComponent<Patroller>();
            platform.transform.position = path.pathPoints[0].position;
            platform.moveSpeed = 4f;
            return platform;
        }

        /// <summary>A ground box whose top is at its object's position.</summary>
        private static BoxCollider2D Solid(string name, Transform parent, Vector2 size)
        {
            BoxCollider2D box = Make.Add<BoxCollider2D>(name, parent);
            box.gameObject.layer = Ground;
            box.size = size;
            box.offset = new Vector2(0f, -size.y * 0.5f);
            return box;
        }

        internal static Transform Point(string name, Transform parent, Vector2 at)
        {
            Transform point = Make.Object(name, parent).transform;
            point.position = at;
            return point;
        }
    }
}
