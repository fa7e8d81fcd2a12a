using Egg;
using Egg.AnimatorUtilities;
using Egg.Characters;
using Egg.Characters.Player;
using Egg.Managers;
using Egg.Puke;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// One scene per level of LevelData.json, under Assets/Scenes/Levels/, all with the same
    /// layout: a wall at the left, the start, ground, a checkpoint, a coin, a pit with a kill
    /// zone, more ground and the goal, whose trigger completes the level.
    /// </summary>
    public static class LevelScenes
    {
        public const int GroundLayer = 8, PlayerLayer = 9, PlayerBodyLayer = 10;

        public static readonly Vector2 Start = new Vector2(0f, 0f), CheckpointAt = new Vector2(6f, 0f), CoinAt = new Vector2(9f, 0.5f), GoalAt = new Vector2(24f, 0f);
        /// <summary>The pit between the two grounds, from x 12 to 14.</summary>
        public const float PitFrom = 12f, PitTo = 14f, WallAt = -4f;

        /// <summary>What a level holds besides the shared layout, by sceneID.</summary>
        private static readonly System.Collections.Generic.Dictionary<string, System.Action> extras = new System.Collections.Generic.Dictionary<string, System.Action>
        {
            { "Tutorial", IntroLevel.Build },
            { "Level01", PukeLevel.Build },
            { "Level02", EnemyLevel.Build },
            { "Level03", PropsLevel.Build },
            { "AuntBoss", AuntBossLevel.Build },
        };

        public static void RegisterAll()
        {
            LayerMask.SetLayerName(GroundLayer, "Ground");
            LayerMask.SetLayerName(PlayerLayer, "Player");
            LayerMask.SetLayerName(PlayerBodyLayer, "PlayerBody");
            for (int i = 0; i < LevelDataManager.GetLevelCount(); i++)
            {
                string id = LevelDataManager.GetLevelData(i).sceneID;
                System.Action extra;
                extras.TryGetValue(id, out extra);
                Engine.RegisterScene(id, "Assets/Scenes/Levels/" + id + ".unity", () => { Build(); if (extra != null) extra(); });
            }
        }

        public static void Build()
        {
            Make.Add<PlayerStartPoint>("PlayerStartPoint").transform.position = Start;

            Box("Wall", new Vector2(WallAt - 1f, -2f), new Vector2(WallAt, 12f), GroundLayer);
            Box("Ground", new Vector2(WallAt, -2f), new Vector2(PitFrom, 0f), GroundLayer);
            Box("Ground 2", new Vector2(PitTo, -2f), new Vector2(40f, 0f), GroundLayer);

            PlayerController player = Player();

            Box("Checkpoint", CheckpointAt + new Vector2(-0.5f, 0f), CheckpointAt + new Vector2(0.5f, 4f), 0, true).gameObject.AddComponent<Checkpoint>();
            Coin(CoinAt);
            Box("KillZone", new Vector2(PitFrom - 4f, -6f), new Vector2(PitTo + 4f, -4f), 0, true).gameObject.AddComponent<KillZone>();

            PlayerTrigger goal = Box("Goal", GoalAt + new Vector2(-0.5f, 0f), GoalAt + new Vector2(0.5f, 4f), 0, true).gameObject.AddComponent<PlayerTrigger>();
            goal.OnPlayerEnter.AddPersistentListener(player, "SetLevelComplete");
        }

        /// <summary>
        /// The player: feet at its position, a box for Controller2D's rays against the ground, a
        /// kinematic body so triggers see it, the body collider (tagged Player) that triggers and
        /// enemies react to, a grip collider at the hands, the puke, the death puke and the
        /// animator with the states whose events the controller waits on and the states of the
        /// body off the ground. Its SuperPrefabLoader starts it, as on the character prefab.
        /// </summary>
        private static PlayerController Player()
        {
            PlayerController player = Make.Add<PlayerController>("Player");
            player.gameObject.AddComponent<SuperPrefabLoader>();
            player.gameObject.layer = PlayerLayer;
            player.disableOnKill = false;
            player.wallLeap = new Vector2(10f, 16f);
            player.gripLeap = new Vector2(8f, 16f);
            player.GetComponent<Controller2D>().collisionMask = 1 << GroundLayer;
            BoxCollider2D box = player.GetComponent<BoxCollider2D>();
            box.size = new Vector2(1f, 1.5f);
            box.offset = new Vector2(0f, 0.75f);
            player.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;

            GameObject graphics = Make.Object("Graphics", player.transform);
            Animator animator = graphics.AddComponent<Animator>();
            graphics.AddComponent<AnimatorEventSender>();
            State(animator, "Warp_in", 1f, 1f, CharacterAnimatorEvent.WarpInComplete);
            State(animator, "Warp_out", 1f, 1f, CharacterAnimatorEvent.WarpOutComplete);
            State(animator, "Death", 1.5f, 0f, CharacterAnimatorEvent.DeathStart);
            animator.AddEvent("Death", 1f, "CharacterEvent", CharacterAnimatorEvent.DeathRespawn);
            animator.AddEvent("Death", 1.5f, "CharacterEvent", CharacterAnimatorEvent.DeathComplete);
            // A landing or a turn runs on: its clip starts the run and goes on into the run clip.
            State(animator, "Jump_end", 0.2f, 0.2f, CharacterAnimatorEvent.RunStarted, "Run");
            State(animator, "Run_flip", 0.2f, 0.2f, CharacterAnimatorEvent.RunStarted, "Run");
            State(animator, "WallSlide_end", 0.2f, 0.2f, CharacterAnimatorEvent.WallIdleStart);
            animator.AddState("Run", 0.4f, true);
            animator.AddEvent("Run", 0.1f, "CharacterEvent", CharacterAnimatorEvent.Footstep);
            animator.AddEvent("Run", 0.3f, "CharacterEvent", CharacterAnimatorEvent.Footstep);
            // In the air and off the ground the body plays clips of its own, without footsteps.
            foreach (CharacterStates state in new[] { CharacterStates.GilbertJumpStart, CharacterStates.GilbertJumpMid, CharacterStates.GilbertJumpRoofImpact,
                CharacterStates.GilbertBounceStart, CharacterStates.GilbertBounceMid, CharacterStates.GilbertStunBounce, CharacterStates.GilbertStunBounceEnd,
                CharacterStates.GilbertWallIdle, CharacterStates.GilbertWallSlide, CharacterStates.GilbertWallSlideJump, CharacterStates.GilbertStickyWallStart,
                CharacterStates.GilbertStickyWallJump, CharacterStates.GilbertStickyRoofStart, CharacterStates.GilbertStickyRoofJump, CharacterStates.GilbertArmHangStart,
                CharacterStates.GilbertArmHangJump, CharacterStates.GilbertEdgeHangStart, CharacterStates.GilbertSwimmingStart, CharacterStates.GilbertSwimmingEnd,
                CharacterStates.GilbertJetpackStart })
                animator.AddState(state.triggerName, 0.5f);

            player.bodyCollider = Trigger<BodyCollider>("Body", player.transform, new Vector2(0f, 0.75f), new Vector2(0.8f, 1.3f));
            player.bulletStormBodyCollider = Trigger<BodyCollider>("Bullet Storm Body", player.transform, new Vector2(0f, 0.75f), new Vector2(0.6f, 0.6f));
            player.bulletStormBodyCollider.gameObject.SetActive(false);
            Trigger<GripCollider>("Grip", player.transform, new Vector2(0f, 1.45f), new Vector2(0.6f, 0.3f));

            Puke(Make.Add<PukeController>("Puke", player.transform).GetComponent<ParticleSystem>());
            DeathPuke deathPuke = Make.Add<DeathPuke>("DeathPuke", player.transform);
            GameObject splash = Make.Object("Splash", deathPuke.transform);
            splash.AddComponent<Animator>();
            splash.SetActive(false);

            player.transform.position = Start;
            return player;
        }

        /// <summary>The puke leaves the mouth forward and down (the player's x scale is -1 facing right), falls and stains what it hits.</summary>
        private static void Puke(ParticleSystem puke)
        {
            puke.transform.localPosition = new Vector3(0f, 1.2f, 0f);
            puke.transform.localRotation = Quaternion.Euler(0f, 0f, -135f);
            ParticleSystem.MainModule main = puke.main;
            main.startSpeed = 8.5f;
            main.startLifetime = 2f;
            main.gravityModifier = 1f;
            main.simulationSpace = ParticleSystemSimulationSpace.World;
            ParticleSystem.EmissionModule emission = puke.emission;
            emission.rateOverTime = 60f;
            ParticleSystem.CollisionModule collision = puke.collision;
            collision.enabled = true;
            collision.collidesWith = ~(1 << PlayerLayer);
        }

        /// <summary>A state of the player's animator whose clip sends a CharacterAnimatorEvent at the time given, and goes on to the next state if one is given.</summary>
        internal static void State(Animator animator, string name, float length, float time, CharacterAnimatorEvent animEvent, string next = null)
        {
            animator.AddState(name, length, false, next);
            animator.AddEvent(name, time, "CharacterEvent", animEvent);
        }

        /// <summary>A coin: it spins until the player takes it, then its pickup clip counts it and it goes.</summary>
        public static void Coin(Vector2 at, Transform parent = null)
        {
            Pickup coin = Box("Coin", at - new Vector2(0.3f, 0f), at + new Vector2(0.3f, 0.6f), 0, true, parent).gameObject.AddComponent<Pickup>();
            coin.killDisableTimer = 0.5f;
            Animation animation = coin.gameObject.AddComponent<Animation>();
            animation.clip = new AnimationClip { name = "Spin", length = 1f, isLooping = true };
            var taken = new AnimationClip { name = "Pickup", length = 0.3f };
            taken.AddEvent(0.3f, "PickupAnimationComplete");
            animation.AddClip(taken, "Pickup");
            coin.OnEntityKill.AddPersistentListener(animation, "Play", "Pickup");
        }

        /// <summary>A box from min to max; a trigger stands on its bottom centre, a solid sits on its centre.</summary>
        public static BoxCollider2D Box(string name, Vector2 min, Vector2 max, int layer, bool trigger = false, Transform parent = null)
        {
            BoxCollider2D box = Make.Add<BoxCollider2D>(name, parent);
            box.gameObject.layer = layer;
            box.size = max - min;
            box.isTrigger = trigger;
            box.transform.position = trigger ? new Vector2((min.x + max.x) * 0.5f, min.y) : (min + max) * 0.5f;
            if (trigger) box.offset = new Vector2(0f, box.size.y * 0.5f);
            return box;
        }

        private static T Trigger<T>(string name, Transform player, Vector2 offset, Vector2 size) where T : Component
        {
            T part = Make.Add<T>(name, player);
            part.gameObject.layer = PlayerLayer;
            // The body is what bullets and enemies hit: a layer of its own, tagged Player.
            if (typeof(T) == typeof(BodyCollider)) { part.gameObject.layer = PlayerBodyLayer; part.gameObject.tag = Enemy.PLAYER_TAG; }
            BoxCollider2D box = part.GetComponent<BoxCollider2D>() ?? part.gameObject.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.offset = offset;
            box.size = size;
            return part;
        }
    }
}
