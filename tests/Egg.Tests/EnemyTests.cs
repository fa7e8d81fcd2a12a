/*
 * Plays scripted runs through level_02 and aunt_boss with the shared PlayTests helpers, stepping
 * the engine frame by frame and asserting on enemy states, positions and the messages the game
 * sends. Ready starts a level by name and hands back the player. Heard collects messages of one
 * type from the moment it is called, so each list must be taken before the action it records.
 * Waits are loops on live state, each capped by a frame count so that a failed wait ends the test
 * instead of hanging it. BurnTheEnemy and ToTheRainbowEgg are internal, so other tests can reach
 * the same points in level_02.
 */
using System.Collections.Generic;
using System.Linq;
using Egg.Characters;
using Egg.Characters.Objects;
using Egg.Characters.Player;
using Egg.Ghost;
using Egg.Managers;
using Egg.Messages;
using Egg.Puke;
using Egg.UI;
using Egg.UI.Game;
using Egg.UI.Panels;
using SollaVik;
using Start;
using UnityEngine;
using Xunit;
using static Egg.Tests.PlayTests;

namespace Egg.Tests
{
    public class EnemyTests : EngineTest
    {
        /// <summary>
        /// If no active object has the name, GameObject.Find returns null and GetComponent throws,
        /// which fails the test at once.
        /// </summary>
        private static T Find<T>(string name) where T : Component
        {
            return GameObject.Find(name).GetComponent<T>();
        }

        private static void WhenTheEnemyTurnsBack(Enemy enemy)
        {
            // Waits up to 600 frames for the enemy to stand idle within 0.5 of PatrolTo, the right
            // end of its patrol. It then waits up to 60 more frames while the enemy stays idle, so
            // it returns just as the enemy starts walking back.
            for (int i = 0; i < 600 && !(enemy.currentState == CharacterStates.Idle && enemy.transform.position.x > EnemyLevel.PatrolTo - 0.5f); i++) Engine.Step();
            for (int i = 0; i < 60 && enemy.currentState == CharacterStates.Idle; i++) Engine.Step();
        }

        /// <summary>Runs at the enemy as it comes back from its right turn, and hops onto it.</summary>
        private static void StompTheEnemy(PlayerController player, Enemy enemy)
        {
            WhenTheEnemyTurnsBack(enemy);
            Tap(true);
            // Runs until the enemy is no more than 4.5 units ahead, with a cap of 300 frames. The
            // hop then starts at that distance and comes down on the enemy.
            for (int i = 0; i < 300 && enemy.transform.position.x - player.transform.position.x > 4.5f; i++) Engine.Step();
            Tap(true);
        }

        // ---- Level02: enemies ----

        [Fact]
        public void EnemiesPatrolBetweenTheirPointsJumpInPlaceAndFlyTheirPath()
        {
            Ready(dataPath, "level_02");
            var enemy = Find<Enemy>("Enemy");
            var spider = Find<Enemy>("SpiderChick");
            var chick = Find<Enemy>("FlyingChick");
            // The extremes start far out of range (99 and -99), so the first frame's positions
            // replace them.
            float minX = 99f, maxX = -99f, spiderTop = 0f, chickLow = 99f, chickHigh = -99f;
            int jumps = 0;
            for (int i = 0; i < 300; i++)
            {
                // The state is taken before the step, so a jump is counted once, on the frame it
                // enters JumpStart, rather than on every frame it stays there.
                CharacterStates before = spider.currentState;
                Engine.Step();
                minX = Mathf.Min(minX, enemy.transform.position.x);
                maxX = Mathf.Max(maxX, enemy.transform.position.x);
                spiderTop = Mathf.Max(spiderTop, spider.transform.position.y);
                if (spider.currentState == CharacterStates.JumpStart && before != CharacterStates.JumpStart) jumps++;
                chickLow = Mathf.Min(chickLow, chick.transform.position.y);
                chickHigh = Mathf.Max(chickHigh, chick.transform.position.y);
            }
            // A precision of 1 compares to one decimal place, so the patrol must reach both ends
            // within that rounding.
            Assert.Equal(EnemyLevel.PatrolFrom, minX, 1);
            Assert.Equal(EnemyLevel.PatrolTo, maxX, 1);
            Assert.InRange(spiderTop, 2.8f, 3f);
            // The spider only moves vertically, so its x must still equal its placement in the
            // level; the same holds for the chick below.
            Assert.Equal(EnemyLevel.SpiderAt.x, spider.transform.position.x);
            // A jump and a landing take 0.7 s, then it waits 1 s.
            Assert.Equal(3, jumps);
            Assert.Equal(1f, chickLow, 1);
            Assert.Equal(5f, chickHigh, 1);
            Assert.Equal(EnemyLevel.ChickAt.x, chick.transform.position.x);
        }

        [Fact]
        public void RunningIntoAnEnemyKillsThePlayer()
        {
            PlayerController player = Ready(dataPath, "level_02");
            var enemy = Find<Enemy>("Enemy");
            // The list is taken before the run, so the single death it records is the one from
            // running into the enemy.
            var deaths = Heard<CTriggerPlayerDeath>();
            Tap(true);
            Engine.Run(1f);

            Assert.Single(deaths);
            Assert.Same(enemy.gameObject, deaths[0].source);
            Assert.Equal(CharacterStates.GilbertDeath, player.currentState);
            // A side hit kills the player but leaves the enemy alive.
            Assert.False(enemy.IsDead);
        }

        [Fact]
        public void JumpingOnAnEnemyBouncesThePlayerAndKillsItAndItComesBackWhenThePlayerRespawns()
        {
            PlayerController player = Ready(dataPath, "level_02");
            var enemy = Find<Enemy>("Enemy");
            var killed = Heard<NEnemyKilled>();
            var respawned = new List<Enemy>();
            Messenger.AddListener<NEnemyRespawned>(m => respawned.Add(m.enemy));
            var enabled = new List<Entity>();
            var disabled = new List<Entity>();
            Messenger.AddListener<NEntityEnabled>(m => enabled.Add(m.entity));
            Messenger.AddListener<NEntityDisabled>(m => disabled.Add(m.entity));
            StompTheEnemy(player, enemy);
            // The kill message may arrive some frames after the landing, so up to 60 frames are
            // allowed for it.
            for (int i = 0; i < 60 && killed.Count == 0; i++) Engine.Step();
            Assert.Same(enemy, killed.Single().enemy);
            Assert.Equal(CharacterStates.GilbertBounceStart, player.currentState);
            Assert.True(player.velocity.y > 10f);
            Assert.Equal(1, StatsManager.numEnemiesKilledOnCurrentLevel);
            // The run's first kill also saves the FirstKill achievement.
            Assert.Contains("FirstKill", ProgressTests.SavedAchievements);
            // Within 1.2 s the dead enemy is made inactive and reported disabled exactly once.
            Engine.Run(1.2f);
            Assert.False(enemy.gameObject.activeSelf);
            Assert.Equal(new Entity[] { enemy }, disabled);

            // On into the pit, and back.
            var deaths = Heard<CTriggerPlayerDeath>();
            // Five seconds cover the player's fall into the pit, the offscreen death and the
            // respawn. After them the enemy is active and alive again, and the level's kill count
            // is back to 0.
            Engine.Run(5f);
            // This list was taken after the stomp, so its first entry is the offscreen death.
            Assert.Equal(KillType.Offscreen, deaths[0].killtype);
            Assert.Equal(CharacterStates.GilbertIdle, player.currentState);
            Assert.True(enemy.gameObject.activeSelf);
            Assert.False(enemy.IsDead);
            Assert.Contains(enemy, respawned);
            Assert.Contains(enemy, enabled);
            Assert.Contains(player, enabled);
            Assert.Equal(0, StatsManager.numEnemiesKilledOnCurrentLevel);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Down onto the fire egg behind the start, then, as the enemy turns back, a jump over it,
        /// puking fire.
        /// </summary>
        internal static void BurnTheEnemy(PlayerController player)
        {
            Tap(false);
            Tap(false, 0.1f);
            // Up to 300 frames are allowed for the player to pick up fire before the enemy's turn
            // is timed.
            for (int i = 0; i < 300 && player.currentPukeType != PukeType.Fire; i++) Engine.Step();
            WhenTheEnemyTurnsBack(GameObject.Find("Enemy").GetComponent<Enemy>());
            Tap(true);
            // The second, longer tap 0.6 s into the run is timed against the returning enemy, so
            // that the fire lands on it.
            Engine.Run(0.6f);
            Tap(true, 0.3f);
            Engine.Run(1f);
        }

        /// <summary>On over the pit with a short hop, whose fire falls into the pit, onto the rainbow egg.</summary>
        internal static void ToTheRainbowEgg(PlayerController player)
        {
            // RunTo stops at x 10.8, where the short hop over the pit begins.
            RunTo(player, 10.8f);
            Tap(true);
            for (int i = 0; i < 300 && player.currentPukeType != PukeType.Rainbow; i++) Engine.Step();
        }

        [Fact]
        public void FirePukeKillsTheEnemyItFallsOnAndRainbowPukeTheEnemyItTouches()
        {
            PlayerController player = Ready(dataPath, "level_02");
            var killed = Heard<NEnemyKilled>();
            var bounces = Heard<CTriggerPlayerBounce>();
            var enemy = Find<Enemy>("Enemy");
            BurnTheEnemy(player);
            // The enemy must die from fire, not from a stomp, so no bounce may come from it.
            Assert.Contains(killed, k => k.enemy == enemy);
            Assert.DoesNotContain(bounces, b => b.source == enemy);

            ToTheRainbowEgg(player);
            Assert.Equal(PukeType.Rainbow, player.currentPukeType);
            var spider = Find<Enemy>("SpiderChick");
            // killed.Last() depends on the fire kill already being in the list, which the earlier
            // Contains assert ensures. The loop waits up to 120 frames for the spider's kill.
            for (int i = 0; i < 120 && killed.Last().enemy != spider; i++) Engine.Step();
            Assert.Same(spider, killed.Last().enemy);
            Assert.Same(spider, bounces.Last().source);
            Assert.Equal(CharacterStates.GilbertBounceStart, player.currentState);
            Assert.Empty(Engine.Exceptions);
        }

        // ---- Level02: bullets ----

        [Fact]
        public void TheEggShootersEggFliesAtThePlayerAndKillsIt()
        {
            PlayerController player = Ready(dataPath, "level_02");
            var deaths = Heard<CTriggerPlayerDeath>();
            // The player is placed 4 units short of the shooter's trigger, so the run carries it
            // into the trigger and the egg is fired at it.
            player.transform.position = new Vector3(EnemyLevel.ShooterTriggerFrom - 4f, 0f);
            Tap(true);
            Engine.Run(1f);
            var egg = GameObject.Find("EggShooterBullet");
            Assert.NotNull(egg);
            // After one second the egg has moved more than 2 units from the shooter towards
            // smaller x, where the player is.
            Assert.True(egg.transform.position.x < EnemyLevel.ShooterAt.x - 2f);

            Engine.Run(1f);
            Assert.Single(deaths);
            Assert.Same(egg, deaths[0].source);
            Assert.Equal(KillType.Normal, deaths[0].killtype);
            Assert.Equal(CharacterStates.GilbertDeath, player.currentState);
            // A bullet death also saves the BulletDeath achievement.
            Assert.Contains("BulletDeath", ProgressTests.SavedAchievements);
        }

        [Fact]
        public void AnEggThatMissesBreaksOnTheGround()
        {
            PlayerController player = Ready(dataPath, "level_02");
            var deaths = Heard<CTriggerPlayerDeath>();
            player.transform.position = new Vector3(EnemyLevel.ShooterTriggerFrom - 4f, 0f);
            Tap(true);
            RunTo(player, EnemyLevel.ShooterTriggerFrom + 0.5f);
            // The player turns back.
            Tap(false);
            Engine.Run(1.5f);
            // By now the egg has broken on the ground. Its y lies between 0.1 and 0.35, and it
            // stays put for the next half second.
            var egg = GameObject.Find("EggShooterBullet").GetComponent<EggShooterBullet>();
            Vector3 broken = egg.transform.position;
            Assert.InRange(broken.y, 0.1f, 0.35f);
            Engine.Run(0.5f);
            Assert.Equal(broken, egg.transform.position);
            // The egg missed, so no death was recorded.
            Assert.Empty(deaths);
        }

        // ---- Level02: the punker guy ----

        [Fact]
        public void ThePunkerGuyShowsHisLivesAndLosesOneWhenThePlayerLandsOnHimWhileHeIsStuck()
        {
            PlayerController player = Ready(dataPath, "level_02");
            var punker = Find<PunkerGuy>("PunkerGuy");
            var lives = Heard<CBossLivesUpdateUI>();
            var bounces = Heard<CTriggerPlayerBounce>();
            player.transform.position = new Vector3(EnemyLevel.PunkerAt.x - 10f, 0f);
            Engine.Run(0.5f);
            // Coming within 10 units brings up three heart children, one for each of the punker's
            // lives.
            Assert.Equal(3, Game.bossHeartsHolder.childCount);
            Assert.Equal(CharacterStates.PunkerGuyHeadbang, punker.currentState);

            // After two seconds, headbanging has given way to being stuck, the state in which this
            // test lands on him.
            Engine.Run(1.5f);
            Assert.Equal(CharacterStates.PunkerGuyHeadbangStuck, punker.currentState);
            Tap(true);
            RunTo(player, EnemyLevel.PunkerAt.x - 4f);
            Tap(true, 0.3f);
            Engine.Run(0.6f);

            Assert.Single(bounces);
            // The lives message counts down from 3 to 2. Half a second later the third heart is
            // dark and the first two stay lit.
            Assert.Equal(2, lives[0].numLives);
            Assert.Equal(CharacterStates.PunkerGuyGetHit, punker.currentState);
            Engine.Run(0.5f);
            var hearts = Game.bossHeartsHolder.GetComponentsInChildren<BossHeartUI>();
            Assert.False(hearts[2].activeHeart.activeSelf);
            Assert.True(hearts[0].activeHeart.activeSelf && hearts[1].activeHeart.activeSelf);
            Assert.False(punker.IsDead);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ThePunkerGuyShowsTheSameHeartsAgainWhenThePlayerComesBackAfterDying()
        {
            PlayerController player = Ready(dataPath, "level_02");
            var deaths = Heard<CTriggerPlayerDeath>();
            player.transform.position = new Vector3(EnemyLevel.PunkerAt.x - 10f, 0f);
            Engine.Run(0.5f);
            // The heart objects are kept so the later check can show that the same instances are
            // reused.
            var hearts = Game.bossHeartsHolder.GetComponentsInChildren<BossHeartUI>();
            // Stomped by the legs, and back at the start.
            player.transform.position = new Vector3(EnemyLevel.LegsAt.x + EnemyLevel.Lanes[1], 0f);
            // 3.5 s covers the stomp and the return to the start.
            Engine.Run(3.5f);
            Assert.Single(deaths);

            player.transform.position = new Vector3(EnemyLevel.PunkerAt.x - 10f, 0f);
            Engine.Run(0.5f);
            Assert.Equal(3, hearts.Length);
            Assert.Equal(hearts, Game.bossHeartsHolder.GetComponentsInChildren<BossHeartUI>());
        }

        [Fact]
        public void RunningIntoThePunkerGuyWhileHeIsStuckBouncesThePlayerOffStunned()
        {
            PlayerController player = Ready(dataPath, "level_02");
            var stuns = Heard<CTriggerPlayerStunBounce>();
            var lives = Heard<CBossLivesUpdateUI>();
            var deaths = Heard<CTriggerPlayerDeath>();
            player.transform.position = new Vector3(EnemyLevel.PunkerAt.x - 10f, 0f);
            Engine.Run(2f);
            Tap(true);
            // Up to 120 frames are allowed for the run to reach him and the stun to fire.
            for (int i = 0; i < 120 && stuns.Count == 0; i++) Engine.Step();

            Assert.Single(stuns);
            // The stun throws the player back 8 units and up 3, so after one more step its
            // velocity points left and up.
            Assert.Equal(new Vector2(-8f, 3f), stuns[0].jumpDistance);
            Engine.Step();
            Assert.True(player.velocity.x < 0f && player.velocity.y > 0f);
            Engine.Run(1f);
            Assert.Empty(deaths);
            // A second later the player is on the ground, alive, and the punker has lost no life.
            Assert.True(player.controller.collisions.below);
            Assert.Empty(lives);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ThePunkerGuyRespawnedWhileStuckCanNoLongerBeHarmed()
        {
            PlayerController player = Ready(dataPath, "level_02");
            var punker = Find<PunkerGuy>("PunkerGuy");
            var stuns = Heard<CTriggerPlayerStunBounce>();
            player.transform.position = new Vector3(EnemyLevel.PunkerAt.x - 10f, 0f);
            Engine.Run(2f);
            Assert.Equal(CharacterStates.PunkerGuyHeadbangStuck, punker.currentState);

            // As the checkpoint does when the player dies.
            punker.Respawn();
            Tap(true);
            for (int i = 0; i < 120 && stuns.Count == 0; i++) Engine.Step();
            // No stun follows, so the respawned punker no longer reacts to being run into.
            Assert.Empty(stuns);
        }

        // ---- Level02: the mega chicken's legs ----

        [Fact]
        public void TheLegsStompTheLaneThePlayerStandsInAfterAWarningWithItsInstantDeathSoundWhileTheCameraHoldsOnTheArena()
        {
            PlayerController player = Ready(dataPath, "level_02");
            var legs = Find<MegaChickenLegs>("MegaChickenLegs");
            var deaths = Heard<CTriggerPlayerDeath>();
            // Lanes[1] is an offset from the legs' x. Standing there makes that lane the one that
            // gets stomped.
            float lane = EnemyLevel.LegsAt.x + EnemyLevel.Lanes[1];
            player.transform.position = new Vector3(lane, 0f);
            Engine.Run(0.9f);
            Assert.False(legs.leftLeg.gameObject.activeSelf);
            // At 0.9 s the leg is still hidden, while the camera already holds on the arena's x.
            Assert.Equal(EnemyLevel.LegsAt.x, Egg.CameraSystem.CameraController.Instance.transform.position.x, 0);

            Engine.Run(0.2f);
            Assert.True(legs.leftLeg.gameObject.activeSelf);
            Assert.Equal(lane, legs.leftLeg.transform.position.x);
            // By 1.1 s the leg hangs over the player's lane with its foot collider off, so the
            // warning cannot kill yet.
            Assert.False(legs.leftLeg.footCollider.gameObject.activeSelf);
            Assert.Empty(deaths);

            Engine.Run(1f);
            Assert.Single(deaths);
            Assert.Equal(KillType.Instant, deaths[0].killtype);
            // An instant death plays its own sound on the player, and the normal death sound is
            // not playing.
            Assert.True(Fabric.EventManager.Instance.IsPlaying("SFX/Characters/Gilbert/Death_instant", player.gameObject));
            Assert.False(Fabric.EventManager.Instance.IsPlaying("SFX/Characters/Gilbert/Death"));
            Assert.True(legs.leftLeg.isOnGround);
            Assert.True(legs.rightLeg.gameObject.activeSelf);
            // Meanwhile the right leg is active over a different lane.
            Assert.NotEqual(lane, legs.rightLeg.transform.position.x);
        }

        [Fact]
        public void TheTrapButtonPressedWhileALegStandsInTheTrapsLaneCatchesTheLeg()
        {
            PlayerController player = Ready(dataPath, "level_02");
            var legs = Find<MegaChickenLegs>("MegaChickenLegs");
            player.transform.position = new Vector3(EnemyLevel.LegsAt.x + EnemyLevel.Lanes[1], 0f);
            // Waits up to 120 frames for the left leg to appear over the lane before the tap.
            for (int i = 0; i < 120 && !legs.leftLeg.gameObject.activeSelf; i++) Engine.Step();
            Tap(false);
            Engine.Run(1f);
            Assert.True(legs.leftLeg.isOnGround);
            // One second after the tap the leg has landed but the trap is not yet Closed. After
            // 0.6 s more it is, and the leg plays Stuck.
            Assert.NotEqual("Closed", Clip(legs.trapLeft));

            Engine.Run(0.6f);
            Assert.Equal("Closed", Clip(legs.trapLeft));
            Assert.True(legs.leftLeg.isTrapped);
            Assert.Equal("Stuck", Clip(legs.leftLeg.GetComponent<Animator>()));
            // The player is still running, not killed.
            Assert.Equal(CharacterStates.GilbertRun, player.currentState);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>The state an animator plays, by the name of its clip.</summary>
        private static string Clip(Animator animator) { return animator.GetCurrentAnimatorClipInfo(0)[0].clip.name; }

        // ---- AuntBoss ----

        /// <summary>Runs into the boss trigger and waits for the intro to bring the aunt in.</summary>
        private PlayerController ToTheFight()
        {
            PlayerController player = Ready(dataPath, "aunt_boss");
            Tap(true);
            // Waits up to 1200 frames for AuntBoss.Instance to become enabled, the sign that the
            // fight has begun.
            for (int i = 0; i < 1200 && !AuntBoss.Instance.enabled; i++) Engine.Step();
            return player;
        }

        [Fact]
        public void TheAuntsIntroEndsTheGhostRecordingStartsHerMusicAndTurnsThePukeToTheBossRocket()
        {
            PlayerController player = Ready(dataPath, "aunt_boss");
            var music = Heard<ATriggerMusic>();
            Tap(true);
            Engine.Run(1f);
            Assert.Equal(CharacterStates.GilbertEndGameSwirl, player.currentState);
            Assert.True(UIController.instance.GetPanel<FramePanel>().gameObject.activeSelf);
            // The ghost recording's frame count once the intro has begun.
            int frames = GhostManager.instance.recording.times.Count;

            Engine.Run(3f);
            Assert.Contains(music, m => m.track == "AuntBoss");
            Assert.False(player.gameObject.activeSelf);
            Engine.Run(1f);
            // The recording gains at most one frame over the next four seconds, so the intro has
            // stopped it.
            Assert.InRange(GhostManager.instance.recording.times.Count, frames, frames + 1);

            Engine.Run(2f);
            Assert.Equal(PukeType.AuntBoss, player.currentPukeType);
            Assert.Equal((Vector3)AuntBossLevel.PlayerAt, player.transform.position);
            Engine.Run(2.5f);
            Assert.True(AuntBoss.Instance.enabled);
            Assert.Equal((Vector3)AuntBossLevel.AuntAt, AuntBoss.Instance.transform.position);
            // Started once, by her intro: a squish kills her once.
            Assert.Single(AuntBoss.Instance.controller.OnSquish.GetInvocationList(), d => d.Target == (object)AuntBoss.Instance);
            // She gets two hearts, and the last test expects two face hits at her death.
            Assert.Equal(2, Game.bossHeartsHolder.childCount);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void SkippingTheIntroStartsTheFightAtOnce()
        {
            PlayerController player = Ready(dataPath, "aunt_boss");
            var music = Heard<ATriggerMusic>();
            Tap(true);
            Engine.Run(1f);
            // The skip is pressed one second into the intro, and 2.5 s later the fight is on.
            Engine.Click(UIController.instance.GetPanel<FramePanel>().btnSkip.gameObject);
            Engine.Run(2.5f);

            Assert.True(AuntBoss.Instance.enabled);
            Assert.Equal(PukeType.AuntBoss, player.currentPukeType);
            Assert.Equal((Vector3)AuntBossLevel.PlayerAt, player.transform.position);
            Assert.Contains(music, m => m.track == "AuntBoss");
            Assert.False(UIController.instance.GetPanel<FramePanel>().gameObject.activeSelf);
        }

        [Fact]
        public void ASkipDuringThePlayersFlightInStopsItAndTheAuntStillFliesAllTheWayIn()
        {
            PlayerController player = Ready(dataPath, "aunt_boss");
            Tap(true);
            // The two loops find the moment the player object is active again, which starts its
            // flight in. Each loop is capped at 600 frames.
            for (int i = 0; i < 600 && player.gameObject.activeSelf; i++) Engine.Step();
            for (int i = 0; i < 600 && !player.gameObject.activeSelf; i++) Engine.Step();
            // The button's press takes 0.4 s of the 0.5 s flight.
            Engine.Click(UIController.instance.GetPanel<FramePanel>().btnSkip.gameObject);
            Engine.Run(1f);
            // A second after the skip the aunt is still not enabled, because she finishes her
            // flight in; two seconds later she stands at AuntAt.
            Assert.False(AuntBoss.Instance.enabled);
            Engine.Run(2f);
            Assert.True(AuntBoss.Instance.enabled);
            Assert.Equal((Vector3)AuntBossLevel.AuntAt, AuntBoss.Instance.transform.position);
            Assert.Equal((Vector3)AuntBossLevel.PlayerAt, player.transform.position);
        }

        [Fact]
        public void ACaughtRainbowEggShieldsThePlayerAndKnocksHerEggsBackAtHer()
        {
            PlayerController player = ToTheFight();
            var shields = Heard<CSetShieldState>();
            var hits = Heard<AAuntGetHit>();
            var deaths = Heard<CTriggerPlayerDeath>();
            // At 2.5 s into the fight the rainbow egg is caught: one shield message, the body
            // collider off and the shield collider on.
            Engine.Run(2.5f);
            Assert.Single(shields);
            Assert.False(player.bulletStormBodyCollider.gameObject.activeSelf);
            Assert.True(GameObject.Find("RainbowShield").GetComponent<Collider2D>().enabled);

            Engine.Run(2f);
            Assert.Single(hits);
            // The knocked-back egg hits her glass once and leaves her face untouched.
            Assert.Equal(1, AuntBoss.Instance.GetGlassDamage);
            Assert.Equal(0, AuntBoss.Instance.GetFaceDamage);
            Assert.Empty(deaths);
        }

        [Fact]
        public void HomingEggsTurnTowardsThePlayer()
        {
            PlayerController player = ToTheFight();
            // At 4.6 s into the fight, exactly two homing eggs are in flight.
            Engine.Run(4.6f);
            var homing = new List<AuntEggHomingBullet>(Object.FindObjectsOfType<AuntEggHomingBullet>());
            Assert.Equal(2, homing.Count);
            // Gives the angle, from 0 to 180 degrees, between the egg's z rotation and the line to
            // the player. DeltaAngle folds it, so 350 against 10 gives 20.
            float Off(AuntEggHomingBullet egg)
            {
                Vector2 to = player.transform.position - egg.transform.position;
                return Mathf.Abs(Mathf.DeltaAngle(egg.transform.eulerAngles.z, Mathf.Atan2(to.y, to.x) * Mathf.Rad2Deg));
            }
            float before = Off(homing[0]);
            Engine.Run(0.5f);
            // Within half a second the first egg must turn more than 10 degrees closer to facing
            // the player.
            Assert.True(Off(homing[0]) < before - 10f);
        }

        [Fact]
        public void ThePlayersDeathRestartsTheFight()
        {
            PlayerController player = ToTheFight();
            var deaths = Heard<CTriggerPlayerDeath>();
            // Away from the rainbow egg, so no shield: her eggs kill.
            Engine.Touch(0, new Vector2(320f, 360f), true);
            // The touch is held for 1.5 s and then released, and up to 600 frames are allowed for
            // the death.
            Engine.Run(1.5f);
            Engine.Touch(0, new Vector2(320f, 360f), false);
            for (int i = 0; i < 600 && deaths.Count == 0; i++) Engine.Step();
            Assert.Single(deaths);

            Engine.Run(2f);
            // Two seconds after the death the player is back at PlayerAt with the boss rocket
            // while the aunt is still off. She returns 1.5 s later with her glass damage reset to
            // 0.
            Assert.False(AuntBoss.Instance.enabled);
            Assert.Equal(PukeType.AuntBoss, player.currentPukeType);
            Assert.Equal((Vector3)AuntBossLevel.PlayerAt, player.transform.position);
            Engine.Run(1.5f);
            Assert.True(AuntBoss.Instance.enabled);
            Assert.Equal(0, AuntBoss.Instance.GetGlassDamage);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void HerLastHitPlaysTheOutroWhichCompletesTheLevelAndShowsTheScore()
        {
            PlayerController player = ToTheFight();
            var deaths = Heard<AAuntDeath>();
            var completed = Heard<NLevelCompleted>();
            // Without input, up to 1200 frames are allowed for her death.
            for (int i = 0; i < 1200 && deaths.Count == 0; i++) Engine.Step();
            Assert.Single(deaths);
            Assert.Equal(2, AuntBoss.Instance.GetFaceDamage);
            // Her death alone does not complete the level. Completion comes about 4.1 s later, and
            // the score panel shows a second after that.
            Assert.Empty(completed);

            Engine.Run(4.1f);
            Assert.Single(completed);
            Engine.Run(1f);
            Assert.True(UIController.instance.GetPanel<ScorePanel>().gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
