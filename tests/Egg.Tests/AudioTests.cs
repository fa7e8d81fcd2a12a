using Egg.AnimatorUtilities;
using Egg.Characters;
using Egg.Characters.Player;
using Egg.Ghost;
using Egg.Managers;
using Egg.Messages;
using Egg.Puke;
using Egg.UI;
using Egg.UI.Buttons;
using Egg.UI.Panels;
using Fabric;
using SollaVik;
using UnityEngine;
using Xunit;

namespace Egg.Tests
{
    /// <summary>Music, sound events, mix snapshots and the sound settings, as the audio middleware is told them.</summary>
    public class AudioTests : EngineTest
    {
        private static EventManager Fabric { get { return EventManager.Instance; } }

        /// <summary>The audio listeners as the Audio scene's load registers them, without the rest of the game.</summary>
        private static void Hooks() { new AudioHooks(); }

        /// <summary>The tutorial was finished in an earlier session, so a start opens the menu.</summary>
        private void PlayedTutorial()
        {
            SaveManager.GetLevelData("tutorial")["highscoreTime"].AsFloat = 30f;
            SaveManager.Save();
            Restart(dataPath);
        }

        private static void Boot()
        {
            Start.Scenes.Boot();
            Engine.Run(3f);
        }

        private static void Click(GameObject target, float wait = 1.5f)
        {
            Engine.Click(target);
            Engine.Run(wait);
        }

        private static void Click(string name, float wait = 1.5f) { Click(GameObject.Find(name), wait); }

        /// <summary>Level 1 started from the map; the player has warped in and waits for a tap.</summary>
        private PlayerController InLevel()
        {
            PlayedTutorial();
            Boot();
            Click("level_01");
            Engine.Click(GameObject.Find("btnPlay"));
            for (int i = 0; i < 300 && (PlayerController.instance == null || PlayerController.instance.currentState != CharacterStates.GilbertWarpIn); i++) Engine.Step();
            Engine.Run(1.1f);
            return PlayerController.instance;
        }

        private static GroupComponent Group(string name) { return FabricManager.Instance.transform.Find(name).GetComponent<GroupComponent>(); }

        private static PauseGamePanel Pause { get { return UIController.instance.GetPanel<PauseGamePanel>(); } }

        private static GameObject PauseButton { get { return UIController.instance.GetComponentInChildren<GameUI>(true).btnPause.gameObject; } }

        [Fact]
        public void TheMenuPlaysMenuMusicAndEachLevelItsTrack()
        {
            InLevel();
            Assert.Equal("Music/Forest", Fabric.Music);

            Click(PauseButton, 1f);
            Click(Pause.btnMainMenu.gameObject, 3f);
            Assert.Equal("Music/Menu", Fabric.Music);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheBossIntroStartsTheBossMusic()
        {
            InLevel();
            new GameObject("GhostManager").AddComponent<GhostManager>();
            var aunt = Start.Make.Add<AuntBoss>("Aunt");
            Start.Make.Add<Animator>("Graphics", aunt.transform);
            var intro = Start.Make.Add<AuntBossIntroController>("Boss Intro");
            intro.auntBoss = aunt;
            Start.Make.Wire(intro);
            Engine.Step();

            intro.StartIntro();
            Engine.Run(3.1f);

            Assert.Equal("Music/AuntBoss", Fabric.Music);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void MusicWithNoTrackPlaysTheDefault()
        {
            Hooks();
            Messenger.Dispatch(new ATriggerMusic());
            Assert.Equal("Music/Laboratorium", Fabric.Music);
        }

        [Fact]
        public void StateChangesPlayTheStateSoundWithTheGroundPukeForJumpsAndInstantForAStompDeath()
        {
            PlayerController player = InLevel();
            PlayTests.Tap(true);
            Assert.True(Fabric.IsPlaying("SFX/Characters/Gilbert/Run", player.gameObject));

            PlayTests.RunTo(player, 5.3f);
            PlayTests.Tap(true, 0.3f);
            Engine.Run(0.6f);
            // The player lands on the puke of its own jump.
            Assert.True(Fabric.IsPlaying("SFX/Characters/Gilbert/Jump_end/Normal", player.gameObject));

            var foot = Start.Make.Add<FootCollider>("Foot");
            foot.transform.position = player.transform.position;
            foot.GetComponent<BoxCollider2D>().isTrigger = true;
            Engine.Step(2);
            Assert.True(Fabric.IsPlaying("SFX/Characters/Gilbert/Death_instant", player.gameObject));
            Assert.False(Fabric.IsPlaying("SFX/Characters/Gilbert/Death"));
        }

        [Fact]
        public void AFootstepPlaysTheFootstepOfTheGroundPuke()
        {
            PlayerController player = InLevel();

            player.GetComponentInChildren<AnimatorEventSender>().CharacterEvent(CharacterAnimatorEvent.Footstep);
            Assert.True(Fabric.IsPlaying("SFX/Characters/Gilbert/Footstep/None", player.gameObject));

            // As the character sends it when the puke around its feet is mostly sticky.
            Messenger.Dispatch(new AFootstep { character = player, characterID = CharacterID.Gilbert, groundPuke = PukeType.Sticky });
            Assert.True(Fabric.IsPlaying("SFX/Characters/Gilbert/Footstep/Sticky", player.gameObject));
        }

        [Fact]
        public void TheRocketsPukeLoopPlaysUntilItsCountdownEnds()
        {
            PlayerController player = InLevel();
            PlayTests.ToTheRocket(player);
            Engine.Run(0.5f);
            Assert.True(Fabric.IsPlaying("SFX/Characters/Gilbert/Puke/Rocket", player.gameObject));

            Engine.Run(3f);
            Assert.False(Fabric.IsPlaying("SFX/Characters/Gilbert/Puke/Rocket"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ThePlayerTouchingACoinOrAGoldenEggPlaysItsPickupSound()
        {
            Hooks();
            MakePickup<Pickup>("Coin");
            GoldenEggPickup egg = MakePickup<GoldenEggPickup>("GoldenEgg");
            var player = new GameObject("Player") { tag = "Player" };
            player.AddComponent<BoxCollider2D>();
            player.AddComponent<Rigidbody2D>().isKinematic = true;

            Engine.Step(2);

            Assert.True(Fabric.IsPlaying("SFX/World/Nugget/Pickup"));
            Assert.True(Fabric.IsPlaying("SFX/World/GoldenEgg/Pickup", egg.gameObject));
            Assert.Empty(Engine.Exceptions);
        }

        private static T MakePickup<T>(string name) where T : Pickup
        {
            var go = new GameObject(name);
            go.AddComponent<BoxCollider2D>().isTrigger = true;
            go.AddComponent<Animation>().clip = new AnimationClip { name = "Spin", length = 1f, isLooping = true };
            T pickup = go.AddComponent<T>();
            pickup.activateOnKillObjects = new Transform[0];
            pickup.deactivateOnKillObjects = new Transform[0];
            pickup.OnEntityKill = new UnityEngine.Events.UnityEvent();
            return pickup;
        }

        [Fact]
        public void AButtonClickPlaysItsAudioEvent()
        {
            Hooks();
            var button = new GameObject("btnPlay").AddComponent<BasicButton>();
            button.audioEvent = "GUI/ButtonClick";

            Click(button.gameObject, 0.1f);

            Assert.True(Fabric.IsPlaying("GUI/ButtonClick"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void IntroCutsPlayTheirCinematicSound()
        {
            Hooks();
            Messenger.Dispatch(new AIntroCameraCut { cut = 3 });
            Assert.True(Fabric.IsPlaying("SFX/Cinematic/Intro/P03"));
        }

        [Fact]
        public void PauseMovesToThePausedSnapshotAndPausesSoundsUntilContinued()
        {
            InLevel();
            Click(PauseButton, 1f);
            Assert.Equal("Paused", Fabric.Snapshot);
            Assert.True(Fabric.IsPaused("SFX/Characters/Gilbert/Run"));
            Assert.False(Fabric.IsPaused("Music/Forest"));

            Click(Pause.btnContinue.gameObject);
            Assert.Equal("Unpaused", Fabric.Snapshot);
            Assert.False(Fabric.IsPaused("SFX/Characters/Gilbert/Run"));
        }

        [Fact]
        public void TheTrailerMutesTheMixUntilATapTwoSecondsLater()
        {
            PlayedTutorial();
            Boot();
            Click("btnTrailer", 0.5f);
            Assert.Equal("Muted", Fabric.Snapshot);

            PlayTests.Tap(true);
            Assert.Equal("Muted", Fabric.Snapshot);
            Engine.Run(2f);
            PlayTests.Tap(true);
            Assert.Equal("Unpaused", Fabric.Snapshot);
        }

        [Fact]
        public void TurningSoundOffMutesEverySoundGroupAtOnceAndAfterARestart()
        {
            PlayedTutorial();
            Boot();
            Click("btnSettings");
            Click("chkSound", 1f);
            Assert.True(Group("SFX").Mute && Group("GUI").Mute);
            Assert.False(Group("Music").Mute);
            Click("btnClose");

            Restart(dataPath);
            Boot();

            Assert.True(Group("SFX").Mute && Group("GUI").Mute);
            Assert.False(Group("Music").Mute);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
