using Egg;
using Egg.AnimatorUtilities;
using Egg.Characters;
using Egg.Characters.Objects;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// The aunt boss fight, added to the shared level layout: a few steps from the start the intro
    /// takes the player to the aunt's arena far to the right, where the player flies under her
    /// while she shoots eggs; a caught rainbow egg gives a shield that knocks her eggs back at her.
    /// Her defeat shows the outro chicken and plays the outro, which completes the level.
    /// </summary>
    public static class AuntBossLevel
    {
        public const int AuntLayer = 11, ShieldLayer = 12;
        public const float IntroTriggerAt = 3f;
        public static readonly Vector2 Arena = new Vector2(100f, 0f), PlayerAt = new Vector2(100f, -4f), AuntAt = new Vector2(100f, 5f);

        public static void Build()
        {
            LayerMask.SetLayerName(AuntLayer, "Aunt");
            LayerMask.SetLayerName(ShieldLayer, "Shield");

            AuntBossIntroController intro = Make.Add<AuntBossIntroController>("AuntBossIntro");
            intro.playerTargetPosition = Make.Add<Checkpoint>("BossCheckpoint");
            intro.playerTargetPosition.transform.position = PlayerAt;
            intro.auntBoss = Make.Add<AuntBoss>("AuntBoss");
            Make.Wire(intro, 0);
            intro.newBackground.gameObject.SetActive(false);
            intro.startPosition.position = PlayerAt + new Vector2(0f, -10f);
            intro.cameraStartPosition.position = new Vector3(Arena.x, Arena.y - 14f, -10f);
            intro.cameraTargetPosition.position = new Vector3(Arena.x, Arena.y, -10f);
            intro.auntStartPosition.position = AuntAt + new Vector2(0f, 10f);
            intro.auntTargetPosition.position = AuntAt;
            // The aunt's arrival clip lets the player in at its end.
            Animator arrival = Make.Add<Animator>("AuntArrival", intro.cutsceneParent);
            arrival.gameObject.AddComponent<AnimatorEventSender>();
            arrival.AddState("Waiting", 0f);
            arrival.AddState("Start", 2f);
            arrival.AddEvent("Start", 2f, "SimpleEvent", AnimatorEvent.BossIntroBeginGilbert);
            Aunt(intro);

            BoxCollider2D trigger = LevelScenes.Box("BossTrigger", new Vector2(IntroTriggerAt - 0.5f, 0f), new Vector2(IntroTriggerAt + 0.5f, 4f), 0, true);
            trigger.gameObject.AddComponent<PlayerTrigger>().OnPlayerEnter.AddPersistentListener(intro, "StartIntro");

            GameObject shield = Make.Object("RainbowShield");
            shield.layer = ShieldLayer;
            shield.AddComponent<Animator>();
            CircleCollider2D round = shield.AddComponent<CircleCollider2D>();
            round.isTrigger = true;
            round.radius = 1.2f;
            shield.AddComponent<RainbowShield>().positionOffsett = new Vector2(0f, 0.75f);
        }

        /// <summary>
        /// The aunt and her attacks: two rounds of a rainbow egg, a volley of three eggs and two
        /// homing eggs from her muzzle; one hit cracks her glass, then each hit breaks a round.
        /// </summary>
        private static void Aunt(AuntBossIntroController intro)
        {
            AuntBoss aunt = intro.auntBoss;
            aunt.gameObject.layer = AuntLayer;
            aunt.transform.position = intro.auntStartPosition.position;
            aunt.id = CharacterID.EggShooter;
            aunt.disableOnKill = false;
            BoxCollider2D box = aunt.GetComponent<BoxCollider2D>();
            box.size = new Vector2(4f, 3f);
            box.isTrigger = true;
            aunt.gameObject.AddComponent<Animator>();
            aunt.outro = Make.Add<AuntBossOutroController>("AuntBossOutro");
            IntroLevel.OutroChicken(aunt.OnEntityKill, AuntAt);
            aunt.glassHits = 1;
            Transform muzzle = Make.Object("Muzzle", aunt.transform).transform;
            muzzle.localPosition = new Vector3(0f, -2f, 0f);
            aunt.muzzles = new[] { muzzle };

            aunt.eggPrefab = Egg<AuntEggBullet>("AuntEgg");
            aunt.homingPrefab = Egg<AuntEggHomingBullet>("AuntHomingEgg");
            aunt.rainbowPrefab = Bullet<RainbowEggBullet>("RainbowEgg");
            var round = new AuntBoss.AttackSequence
            {
                attacks = new[]
                {
                    new AuntBoss.Attack { type = AuntBoss.AttackType.Rainbow, wait = 2f },
                    new AuntBoss.Attack { type = AuntBoss.AttackType.Egg, count = 3, spread = 20f, wait = 1.5f },
                    new AuntBoss.Attack { type = AuntBoss.AttackType.Homing, count = 2, spread = 60f, wait = 3f },
                }
            };
            aunt.sequences = new[] { round, round };
        }

        /// <summary>An egg that a shield knocks back at the aunt.</summary>
        private static T Egg<T>(string name) where T : AuntEggBullet
        {
            T egg = Bullet<T>(name);
            egg.bounceCollisionMask = 1 << ShieldLayer;
            egg.returnCollisionMask = 1 << AuntLayer;
            egg.returnColliderRadius = 0.5f;
            return egg;
        }

        /// <summary>A bullet asset the aunt shoots copies of; it hits the player's body.</summary>
        private static T Bullet<T>(string name) where T : Bullet
        {
            GameObject go = Make.Prefab(name);
            CircleCollider2D round = go.AddComponent<CircleCollider2D>();
            round.isTrigger = true;
            round.radius = 0.3f;
            go.AddComponent<Animator>();
            T bullet = go.AddComponent<T>();
            bullet.collisionMask = 1 << LevelScenes.PlayerBodyLayer;
            return bullet;
        }
    }
}
