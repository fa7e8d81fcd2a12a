/*
 * Drives the running game the way a player does, through simulated touches, clicks, keys and frame
 * steps, and checks what the scenes, the player, the messages and the UI panels then show. Setup
 * helpers build on one another: BootAfterTheTutorial saves a played tutorial and boots to the map,
 * OpenLevel opens a level's start panel, StartLevel presses play, and LevelLoaded waits for the
 * warp-in. Ready adds the wait until input is accepted, and Tap, RunTo and the route helpers then
 * move the player. Heard and direct Messenger listeners record what the game dispatches, and most
 * tests end by checking that the engine raised no exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using Egg.AnimatorUtilities;
using Egg.Characters;
using Egg.Characters.Player;
using Egg.Managers;
using Egg.Messages;
using Egg.Player;
using Egg.Puke;
using Egg.UI;
using Egg.UI.Game;
using Egg.UI.Panels;
using Egg.Utils;
using Egg.World;
using SollaVik;
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Egg.Tests
{
    public class PlayTests : EngineTest
    {
        /// <summary>
        /// Looked up on every access rather than cached, so after a retry or a return to the map it
        /// reaches the panel of the current UIController.
        /// </summary>
        internal static ScorePanel Score { get { return UIController.instance.GetPanel<ScorePanel>(); } }
        internal static PauseGamePanel Pause { get { return UIController.instance.GetPanel<PauseGamePanel>(); } }
        /// <summary>
        /// Passing true also finds the GameUI while it is inactive.
        /// </summary>
        internal static GameUI Game { get { return UIController.instance.GetComponentInChildren<GameUI>(true); } }

        /// <summary>The game stays paused and the player still until the panel's close button; then the panel goes and he runs on.</summary>
        internal static void PausedUntilClosed(PlayerController player, GameObject panel, GameObject close)
        {
            // A time scale of 0 is what keeps the player still through the whole unscaled second
            // that follows.
            Assert.Equal(0f, Time.timeScale);
            float x = player.transform.position.x;
            Engine.Run(1f);
            Assert.Equal(x, player.transform.position.x);

            Engine.Click(close);
            // The 1.5 s gives the panel time to close and the player time to run again at full
            // speed.
            Engine.Run(1.5f);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(panel.activeSelf);
            Assert.True(player.transform.position.x > x);
        }

        /// <summary>
        /// Uses the test's own dataPath and the default level.
        /// </summary>
        private PlayerController StartLevel() { return StartLevel(dataPath); }

        /// <summary>Starts the game with the tutorial played, and a level (level 1) from the map and its start panel.</summary>
        internal static PlayerController StartLevel(string dataPath, string level = "level_01")
        {
            OpenLevel(dataPath, level);
            Engine.Click(GameObject.Find("btnPlay"));
            return LevelLoaded();
        }

        /// <summary>The game started with the tutorial played and the ghost setting as given, showing the map.</summary>
        internal static void BootAfterTheTutorial(string dataPath, bool showGhost = false)
        {
            // A stored best time for the tutorial marks it as played, so the boot goes to the map.
            SaveManager.GetLevelData("tutorial")["highscoreTime"].AsFloat = 40f;
            SaveManager.isSettingsGhost = showGhost;
            // Saving before Restart matters: the restart reloads from the save, which also keeps
            // any level that OpenLevel activated just before.
            SaveManager.Save();
            Restart(dataPath);
            Scenes.Boot();
            Engine.Run(3f);
        }

        /// <summary>The game started with the tutorial played and the level open, and the level's start panel open on the map.</summary>
        internal static void OpenLevel(string dataPath, string level)
        {
            // Only activated levels take taps on the map, so the level is activated before the
            // boot that saves it.
            SaveManager.SetIsActivated(SaveManager.GetLevelData(level), true);
            BootAfterTheTutorial(dataPath);
            Engine.Click(GameObject.Find(level));
            Engine.Run(1.5f);
        }

        /// <summary>
        /// Steps up to 300 frames until a player exists and is in the warp-in state. If that never
        /// happens it still returns, possibly null, and the caller's asserts fail.
        /// </summary>
        internal static PlayerController LevelLoaded()
        {
            // The null check comes first, so currentState is never read on a player that is
            // missing while the scene loads.
            for (int i = 0; i < 300 && (PlayerController.instance == null || PlayerController.instance.currentState != CharacterStates.GilbertWarpIn); i++) Engine.Step();
            return PlayerController.instance;
        }

        /// <summary>A level (level 1) started from the map and the player warped in, waiting for the first tap.</summary>
        internal static PlayerController Ready(string dataPath, string level = "level_01")
        {
            PlayerController player = StartLevel(dataPath, level);
            // 1.1 s is the warp-in time after which the first test finds input accepted and the
            // player idle.
            Engine.Run(1.1f);
            return player;
        }

        internal static void Tap(bool right, float seconds = 0.1f)
        {
            // x 960 lands on the right half of the screen and 320 on the left; both use the same
            // height.
            Vector2 at = new Vector2(right ? 960f : 320f, 360f);
            Engine.Touch(0, at, true);
            // The hold time decides the move: the 0.1 s default runs or turns, while the 0.3 to
            // 0.4 s holds the routes use give jumps.
            Engine.Run(seconds);
            Engine.Touch(0, at, false);
            // One more frame so the release is handled before the caller continues.
            Engine.Step();
        }

        /// <summary>
        /// Only works when the player moves right. It gives up silently after 600 frames, and the
        /// caller's later asserts catch a player that never got there.
        /// </summary>
        internal static void RunTo(PlayerController player, float x)
        {
            for (int i = 0; i < 600 && player.transform.position.x < x; i++) Engine.Step();
        }

        /// <summary>Runs right, over the pit, to the goal.</summary>
        internal static void PlayToTheGoal(PlayerController player)
        {
            // The first tap starts the run right from idle; the held tap at x 10.5 is the jump
            // over the pit.
            Tap(true);
            RunTo(player, 10.5f);
            Tap(true, 0.3f);
            RunTo(player, LevelScenes.GoalAt.x - 1f);
            // Ten extra frames let the goal register the player once he reaches it.
            Engine.Step(10);
        }

        /// <summary>Level 1: over the pit, up onto the step, and from there onto the rocket egg on the ledge, until the player has the rocket.</summary>
        internal static void ToTheRocket(PlayerController player)
        {
            Tap(true);
            RunTo(player, 10.5f);
            Tap(true, 0.3f);
            RunTo(player, 18f);
            // The long hold at x 18 jumps onto the step, and the left taps that follow turn him
            // back and jump onto the ledge with the egg.
            Tap(true, 0.4f);
            Engine.Run(0.3f);
            Tap(false);
            Tap(false, 0.4f);
            // Waits at most 300 frames for the rocket, so a missed jump ends here with another
            // puke type and the caller's asserts fail.
            for (int i = 0; i < 300 && player.currentPukeType != PukeType.Rocket; i++) Engine.Step();
        }

        /// <summary>
        /// The listener stays registered for the rest of the test, so the returned list keeps
        /// filling as messages of that type arrive.
        /// </summary>
        internal static List<T> Heard<T>() where T : Message
        {
            var heard = new List<T>();
            Messenger.AddListener<T>(m => heard.Add(m));
            return heard;
        }

        [Fact]
        public void StartingALevelWarpsThePlayerInAndItsFirstTapStartsTheTimer()
        {
            PlayerController player = StartLevel();
            Assert.True(SceneManager.GetSceneByName("Level01").isLoaded);
            // Within three decimals the warped-in player stands at the level's start point.
            Assert.Equal(0f, Vector3.Distance(LevelScenes.Start, player.transform.position), 3);
            Assert.False(PlayerInputController.instance.isAcceptingInput);

            Engine.Run(1.1f);
            Assert.True(PlayerInputController.instance.isAcceptingInput);
            Assert.Equal(CharacterStates.GilbertIdle, player.currentState);
            Engine.Run(1f);
            // Even a second after input opens, the clock stays at zero until the first tap.
            Assert.Equal(0f, UIController.instance.GetCurrentGameTime());

            var started = Heard<NLevelStarted>();
            Tap(true);
            Engine.Run(1f);
            Assert.Single(started);
            // The tap's 0.1 s hold and its release frame come on top of the second, so the time is
            // allowed up to 1.2 s.
            Assert.InRange(UIController.instance.GetCurrentGameTime(), 1f, 1.2f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TapsOnTheRightAndLeftHalvesRunAndTurnThePlayer()
        {
            PlayerController player = Ready(dataPath);
            Tap(true);
            Engine.Run(0.5f);
            float x = player.transform.position.x;
            // Half a second of running from the start has to take him past x 2.
            Assert.True(x > 2f);
            Assert.Equal(CharacterStates.GilbertRun, player.currentState);

            Tap(false);
            Engine.Run(0.5f);
            Assert.Equal(-1, player.WalkDirection);
            // After the turn he has to be more than a unit left of where he was, not merely slowed
            // down.
            Assert.True(player.transform.position.x < x - 1f);
            Assert.Equal(CharacterStates.GilbertRun, player.currentState);

            // A touch the system cancels releases its side; one on the pause button does not steer.
            var presses = new List<bool>();
            Messenger.AddListener<CTriggerRightInput>(m => presses.Add(m.isKeyDown));
            Engine.Touch(1, new Vector2(960f, 360f), true);
            Engine.Step();
            Engine.CancelTouch(1);
            Engine.Step();
            // Touch ids 1 and 2 are separate from the id 0 that Tap uses, so no earlier hold is
            // involved.
            Engine.Touch(2, Game.btnPause.transform.position, true);
            Engine.Step();
            // Only the cancelled right-half touch shows up, as a press followed by a release; the
            // pause button touch adds nothing.
            Assert.Equal(new[] { true, false }, presses);
        }

        [Fact]
        public void ATapOnTheFacingSideJumpsAndThePlayerLandsOnTheGround()
        {
            PlayerController player = Ready(dataPath);
            Tap(true);
            // A run to x 5.3 leaves room for a whole jump before the pit that PlayToTheGoal jumps
            // at 10.5.
            RunTo(player, 5.3f);
            // He is already facing right, so this held tap on the right jumps instead of turning.
            Tap(true, 0.3f);
            Engine.Run(0.2f);
            Assert.True(player.transform.position.y > 2f);
            Assert.False(player.controller.collisions.below);

            Engine.Run(0.6f);
            // After 0.8 s in all he is back at ground height, y 0 to two decimals.
            Assert.Equal(0f, player.transform.position.y, 2);
            Assert.True(player.controller.collisions.below);
            Assert.Equal(CharacterStates.GilbertRun, player.currentState);
            // A ground query finds the ground only through a mask holding its layer.
            player.controller.GetHitDirection(Controller2D.Direction.Down, 0.1f, out Controller2D.HitData ground, 1 << LevelScenes.GroundLayer);
            player.controller.GetHitDirection(Controller2D.Direction.Down, 0.1f, out Controller2D.HitData ui, LayerMaskUtils.uiMask);
            Assert.True(ground.hit);
            Assert.False(ui.hit);
        }

        [Fact]
        public void ThePlayerSlidesDownAWallAndJumpsOffIt()
        {
            PlayerController player = Ready(dataPath);
            // From the start a left tap runs him into the wall, where he stops and stands against
            // it.
            Tap(false);
            Engine.Run(0.8f);
            Assert.Equal(CharacterStates.GilbertWallIdle, player.currentState);
            // He rests half a unit right of the wall's x.
            Assert.Equal(LevelScenes.WallAt + 0.5f, player.transform.position.x, 2);

            // A held tap toward the wall climbs it, and after half a second he is sliding down
            // with a negative y velocity.
            Tap(false, 0.3f);
            Engine.Run(0.5f);
            Assert.Equal(CharacterStates.GilbertWallSlide, player.currentState);
            Assert.True(player.controller.collisions.left);
            float y = player.transform.position.y;
            Assert.True(player.velocity.y < 0f);

            Tap(true);
            // The jump off the wall is checked right after the tap, before any further time
            // passes.
            Assert.Equal(CharacterStates.GilbertWallSlideJump, player.currentState);
            Engine.Run(0.1f);
            Assert.True(player.transform.position.x > LevelScenes.WallAt + 1.5f);
            Assert.True(player.transform.position.y > y);
        }

        [Fact]
        public void FallingIntoThePitPlaysTheDeathAndRespawnsAtTheLastCheckpoint()
        {
            PlayerController player = Ready(dataPath);
            var kills = new List<KillType>();
            Messenger.AddListener<CTriggerPlayerDeath>(m => kills.Add(m.killtype));
            var events = new List<CharacterAnimatorEvent>();
            // The animator listener is bound to the player's game object, so only his events are
            // collected.
            Messenger.AddListener<NAnimatorEvent>(m => events.Add(m.animEvent), player.gameObject);

            Tap(true);
            // 5.5 s covers running into the pit, the death animation and the respawn.
            Engine.Run(5.5f);
            Assert.Equal(new[] { KillType.Offscreen }, kills);
            // Only events whose names start with "Death" are compared, so other animator events in
            // between do not matter; the three must come in this order.
            Assert.Equal(new[] { CharacterAnimatorEvent.DeathStart, CharacterAnimatorEvent.DeathRespawn, CharacterAnimatorEvent.DeathComplete }, events.FindAll(e => e.ToString().StartsWith("Death")));
            Assert.Equal(0f, Vector3.Distance(LevelScenes.CheckpointAt, player.transform.position), 2);
            Assert.Equal(CharacterStates.GilbertIdle, player.currentState);

            Tap(true);
            Engine.Run(0.3f);
            // After the respawn the next tap has to move him more than a unit past the checkpoint.
            Assert.True(player.transform.position.x > LevelScenes.CheckpointAt.x + 1f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AtTheGoalTheScorePanelCountsThePenaltiesAndPostsTheScore()
        {
            PlayerController player = Ready(dataPath);
            var completed = Heard<NLevelCompleted>();
            var scores = Heard<NNewScoreData>();
            var posted = new List<float>();
            Messenger.AddListener<NPostScore>(m => posted.Add(m.timeScore));

            PlayToTheGoal(player);
            Assert.Single(completed);
            // The posted duration is the run time before any penalties are added.
            float duration = scores[0].duration;
            Assert.Equal(1, scores[0].numCoins);
            Assert.Equal(duration.FormatTimeToString(), Score.txtScoreTime.text);
            // No best time exists before this first finish.
            Assert.Equal("--:--", Score.txtBestScoreTime.text);
            Transform eggSeconds = Score.starEgg.lblAddedTime.transform;
            // The added-seconds label starts on the egg star before it moves.
            Assert.Equal(Score.starEgg.transform.position, eggSeconds.position);

            // The missed egg star's added seconds glide up their path to the total, through its middle.
            var heights = new List<float>();
            // Samples the label's height over 360 frames.
            for (int i = 0; i < 360; i++) { Engine.Step(); heights.Add(eggSeconds.position.y); }
            // Only the heights from the lowest sample on are searched, so a value passed on the
            // way down does not count toward the 300 to 380 band.
            Assert.Contains(heights.Skip(heights.IndexOf(heights.Min())), y => y > 300f && y < 380f);
            // Three missing eggs cost 90 s, 49 missing coins 49 + 10 s.
            float total = duration + 90 + 59;
            Assert.Equal(total.FormatTimeToString(), Score.txtScoreTime.text);
            // As the first finish, the penalised total also becomes the best time.
            Assert.Equal(total.FormatTimeToString(), Score.txtBestScoreTime.text);
            Assert.Equal("1", Score.starCoin.counter.labelValue.text);
            Assert.Equal("0", Score.starEgg.counter.labelValue.text);
            // The score is posted exactly once, and with the penalties included.
            Assert.Equal(new[] { total }, posted);
            Assert.Equal(total, SaveManager.GetHighscoreTimeCurrentLevel(), 3);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Level 3 from the start: left to the super secret, back over the pit and along the row of
        /// coins, and on past each prop to the goal.
        /// </summary>
        internal static void PlayLevel3(PlayerController player)
        {
            Tap(false);
            // Waits up to 120 frames for him to reach the wall on the left before turning back.
            for (int i = 0; i < 120 && player.currentState != CharacterStates.GilbertWallIdle; i++) Engine.Step();
            Tap(true);
            RunTo(player, 10.2f);
            Tap(true, 0.3f);
            // Thrown by the trampoline into the sticky pool, and on up to the grip point.
            RunTo(player, 52.5f);
            Tap(true, 0.3f);
            Engine.Run(0.5f);
            Tap(true);
            // Past the platforms, the elevator, the buttons and their door, the dimension platforms
            // and the bridge, a wait at the float gate, and up onto the sticky egg.
            RunTo(player, 100f);
            RunTo(player, 132.3f);
            Tap(true, 0.3f);
            for (int i = 0; i < 300 && player.currentPukeType != PukeType.Sticky; i++) Engine.Step();
            // Up the block from its foot, held until it sinks and the player is over it.
            for (int i = 0; i < 300 && player.currentState != CharacterStates.GilbertWallIdle; i++) Engine.Step();
            // Holding touch 0 on the right half, rather than tapping, keeps him pushing up the
            // block until he is four units short of the goal.
            Engine.Touch(0, new Vector2(960f, 360f), true);
            for (int i = 0; i < 300 && player.transform.position.x < PropsLevel.GoalAt.x - 4f; i++) Engine.Step();
            Engine.Touch(0, new Vector2(960f, 360f), false);
            RunTo(player, PropsLevel.GoalAt.x - 1f);
            Engine.Step(10);
        }

        [Fact]
        public void EveryEggAndFiftyCoinsOfARunPastEachPropEarnThreeStarsNoAddedTimeAndTheCompletionistAchievements()
        {
            // Level 3 is the route that PlayLevel3 follows.
            PlayerController player = Ready(dataPath, "level_03");
            var stars = new List<int>();
            var times = new List<float>();
            Messenger.AddListener<NPostScore>(m => { stars.Add(m.numStars); times.Add(m.timeScore); });
            var props = new List<string>();
            Messenger.AddListener<CTriggerTrampoline>(m => props.Add("trampoline"));
            Messenger.AddListener<CTriggerPlayerPoolBounce>(m => props.Add("pool"));
            Messenger.AddListener<CTriggerGrip>(m => props.Add("grip"));
            // One message type gives both entries, so the elevator has to start and then stop.
            Messenger.AddListener<AElevatorMovement>(m => props.Add(m.moving ? "elevator" : "stopped"));
            Messenger.AddListener<ADimensionPlatformUpdate>(m => props.Add("dimension"));
            Messenger.AddListener<CTriggerAbilityEggCrack>(m => props.Add("sticky egg"));
            Messenger.AddListener<NLevelCompleted>(m => props.Add("goal"));
            GameObject block = GameObject.Find("Sticky Block");
            Vector3 blockAt = block.transform.position;
            // The block reports through its own event instead of the Messenger, and only a hold is
            // recorded.
            block.GetComponent<PlayerAttachedChecker>().OnStatusChangedEvent.AddListener(held => { if (held) props.Add("block"); });

            PlayLevel3(player);
            // Distinct keeps the first occurrence of each entry in order, so repeated props are
            // allowed, but each must first appear in this order.
            Assert.Equal(new[] { "trampoline", "pool", "grip", "elevator", "stopped", "dimension", "sticky egg", "block", "goal" }, props.Distinct());
            Assert.True(GameObject.Find("Oneshot Platform").GetComponent<Patroller>().oneshotstarted);
            Assert.Null(GameObject.Find("Button Door"));
            Assert.Empty(GameObject.Find("Disappearing Bridge").GetComponentsInChildren<BoxCollider2D>());
            // Read before waiting for the score panel, which stops the clock, so it is the run's
            // time.
            float duration = UIController.instance.GetCurrentGameTime();
            Assert.True(duration < 60f);
            // Halfway through its 3.5 s the found secret's balloon is halfway up its path.
            Engine.Run(1.75f);
            Assert.InRange(Score.secret.balloon.transform.position.y, 400f, 620f);
            // 1.75 s plus 3.25 s gives the score panel 5 s to post its score.
            Engine.Run(3.25f);
            Assert.Equal(new[] { 3 }, stars);
            // With every egg, fifty coins and the secret, nothing is added: the posted time equals
            // the run time and earns three stars.
            Assert.Equal(new[] { duration }, times);
            Assert.Equal(duration.FormatTimeToString(), Score.txtScoreTime.text);
            Assert.Equal("50", Score.starCoin.counter.labelValue.text);
            Assert.Equal("3", Score.starEgg.counter.labelValue.text);
            // The achievements are read from the saved JSON, so they have been written to the
            // save.
            foreach (string id in new[] { "StarMaster", "LevelCompletionist", "HighScoreMaster" }) Assert.Contains(id, ProgressTests.SavedAchievements);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheScorePanelsRetryButtonReplaysTheLevel()
        {
            PlayerController player = Ready(dataPath);
            PlayToTheGoal(player);
            // Three seconds let the score panel finish before its buttons are used.
            Engine.Run(3f);

            Engine.Click(Score.btnRetry.gameObject);
            PlayerController replay = LevelLoaded();
            // The retry builds a new player and does not reuse the old one.
            Assert.NotSame(player, replay);
            Assert.Equal(0f, Vector3.Distance(LevelScenes.Start, replay.transform.position), 3);
            Engine.Run(1.1f);
            Assert.False(Score.gameObject.activeSelf);
            // After the replay's warp-in the clock is back at zero.
            Assert.Equal(0f, UIController.instance.GetCurrentGameTime());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheScorePanelsNextButtonGoesBackToTheMapWithTheNextLevelChosen()
        {
            PlayerController player = Ready(dataPath);
            PlayToTheGoal(player);
            Engine.Run(3f);

            Engine.Click(Score.btnNext.gameObject);
            Engine.Run(5f);
            Assert.True(SceneManager.GetSceneByName("Main").isLoaded);
            // Both the Game scene and the level scene have been unloaded.
            Assert.False(SceneManager.GetSceneByName("Game").isLoaded);
            Assert.False(SceneManager.GetSceneByName("Level01").isLoaded);
            // The map opens with the start panel of the following level already shown.
            Assert.Equal("3: STICKY SITUATION", Object.FindObjectOfType<StartLevelPanel>().lblTitle.text);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PauseStopsTimeShowsTheRunAndContinues()
        {
            PlayerController player = Ready(dataPath);
            Tap(true);
            Engine.Run(1.8f);
            // Escape is pressed and released one frame apart, as a key tap.
            Engine.Key(KeyCode.Escape, true);
            Engine.Step();
            Engine.Key(KeyCode.Escape, false);
            Engine.Run(1f);
            Assert.True(Pause.gameObject.activeSelf);
            Assert.Equal(UIController.instance.GetCurrentGameTime().FormatTimeToString(), Pause.txtCurrentTime.text);
            Assert.Equal("--:--", Pause.txtBestTime.text);
            // By 1.8 s into the run he has picked up one coin.
            Assert.Equal("1", Pause.txtCoins.text);
            PausedUntilClosed(player, Pause.gameObject, Pause.btnContinue.gameObject);
        }

        [Fact]
        public void PausesRestartButtonReplaysTheLevelAtFullSpeed()
        {
            PlayerController player = Ready(dataPath);
            Tap(true);
            // The click comes right after the first tap, while he is running.
            Engine.Click(Game.btnPause.gameObject);
            Engine.Run(1f);
            Assert.Equal(0f, Time.timeScale);

            Engine.Click(Pause.btnRestart.gameObject);
            PlayerController replay = LevelLoaded();
            Assert.NotSame(player, replay);
            Engine.Run(1.5f);
            // Replaying resets the time scale that the pause set to 0.
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Pause.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PausesMenuButtonGoesBackToTheMap()
        {
            Ready(dataPath);
            Engine.Click(Game.btnPause.gameObject);
            Engine.Run(1f);

            Engine.Click(Pause.btnMainMenu.gameObject);
            Engine.Run(3f);
            Assert.True(SceneManager.GetSceneByName("Main").isLoaded);
            Assert.False(SceneManager.GetSceneByName("Level01").isLoaded);
            // Coming back from the pause menu opens no start panel.
            Assert.Null(Object.FindObjectOfType<StartLevelPanel>());
            Assert.Equal(1f, Time.timeScale);

            // The reloaded map takes taps only on activated levels.
            Engine.Click(GameObject.Find("level_05"));
            Engine.Run(1.5f);
            Assert.Null(Object.FindObjectOfType<StartLevelPanel>());
            Engine.Click(GameObject.Find("level_01"));
            Engine.Run(1.5f);
            Assert.Equal("2: FIRST STEPS", Object.FindObjectOfType<StartLevelPanel>().lblTitle.text);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void SettingsOpenOverThePausePanelTheGameStaysPausedAndTheGameTimerShowsOnlyWithItsSetting()
        {
            PlayerController player = Ready(dataPath);
            GameTimer timer = Game.gameTimer;
            Tap(true);
            Engine.Click(Game.btnPause.gameObject);
            Engine.Run(1f);
            float x = player.transform.position.x;
            // The game timer is hidden while its setting is off.
            Assert.False(timer.gameObject.activeSelf);

            Engine.Click(Pause.btnSettings.gameObject);
            Engine.Run(1.5f);
            var settings = UIController.instance.GetPanel<SettingsPanel>();
            Assert.True(settings.gameObject.activeSelf);
            Assert.True(Pause.gameObject.activeSelf);
            Assert.Equal(0f, Time.timeScale);
            // Opening settings over the pause panel neither unpauses the game nor moves the
            // player.
            Assert.Equal(x, player.transform.position.x);
            Engine.Click(settings.chkGameTimer.gameObject);
            Engine.Run(0.5f);
            // The checkbox changes the saved setting and shows the timer right away, even while
            // paused.
            Assert.True(SaveManager.isSettingsGameTimer);
            Assert.True(timer.gameObject.activeSelf);
            Assert.Equal(timer.currentTime.FormatTimeToString(), timer.label.text);

            Engine.Click(settings.btnClose.gameObject);
            Engine.Run(1.5f);
            Assert.False(settings.gameObject.activeSelf);
            Assert.True(Pause.gameObject.activeSelf);
            // Closing settings goes back to the pause panel, and the game stays paused.
            Assert.Equal(0f, Time.timeScale);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void LandingOnTheRocketEggGivesTheRocketWhoseCountdownShowsItsSecondsThenEndsItAndGivesThePukeBack()
        {
            OpenLevel(dataPath, "level_01");
            // Registered before play is pressed, so a countdown that completes while the level
            // loads would also be caught.
            var complete = Heard<NCountdownTimerComplete>();
            Engine.Click(GameObject.Find("btnPlay"));
            PlayerController player = LevelLoaded();
            Engine.Run(1.1f);
            GameCountdownTimer countdown = Game.gameCountdownTimer;
            var egg = GameObject.Find("Rocket egg").GetComponent<AbilityEnemy>();
            var ability = Heard<CTriggerNewPlayerAbility>();
            ToTheRocket(player);
            // Exactly one ability message, carrying the same egg that is now dead and playing its
            // crack clip.
            Assert.Same(egg, ability.Single().abilityEnemy);
            Assert.True(egg.IsDead);
            Assert.Equal("Crack", egg.animator.GetCurrentAnimatorClipInfo(0)[0].clip.name);
            Assert.Empty(complete);
            float y = player.transform.position.y;
            Engine.Run(0.5f);
            Assert.True(countdown.label.gameObject.activeInHierarchy);
            // Half a second after the egg, the countdown shows 2; a second later it shows 1 and he
            // has climbed more than 10 units.
            Assert.Equal("2", countdown.label.text);
            Engine.Run(1f);
            Assert.Equal("1", countdown.label.text);
            Assert.True(player.transform.position.y > y + 10f);
            Assert.Equal(CharacterStates.GilbertJetpackStart, player.currentState);

            Engine.Run(1.6f);
            // 3.1 s after the egg the countdown has finished once, shows 0 and returns the normal
            // puke.
            Assert.Single(complete);
            Assert.Equal("0", countdown.label.text);
            Assert.Equal(PukeType.Normal, player.currentPukeType);
            Engine.Run(2f);
            // Two seconds later the countdown itself is hidden.
            Assert.False(countdown.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
