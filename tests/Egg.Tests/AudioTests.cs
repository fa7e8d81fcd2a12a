using Egg.AnimatorUtilities;
using Egg.Characters;
using Egg.Characters.Player;
using Egg.Managers;
using Egg.Messages;
using Egg.Puke;
using Egg.UI.Buttons;
using Fabric;
using SollaVik;
using UnityEngine;
using Xunit;

namespace Egg.Tests
{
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
            ProgressTests.Restart(dataPath);
        }

        private static void Boot()
        {
            Start.Scenes.Boot();
            Engine.Run(3f);
        }

        private static GroupComponent Group(string name) { return FabricManager.Instance.transform.Find(name).GetComponent<GroupComponent>(); }

        [Fact]
        public void TheMenuPlaysMenuMusic()
        {
            PlayedTutorial();
            Boot();
            Assert.Equal("Music/Menu", Fabric.Music);
        }

        [Fact]
        public void TurningSoundOffMutesEverySoundGroupAtOnceAndAfterARestart()
        {
            PlayedTutorial();
            Boot();
            Engine.Click(GameObject.Find("btnSettings"));
            Engine.Run(1.5f);
            Engine.Click(GameObject.Find("chkSound"));
            Engine.Run(1f);
            Assert.True(Group("SFX").Mute && Group("GUI").Mute);
            Assert.False(Group("Music").Mute);
            Engine.Click(GameObject.Find("btnClose"));
            Engine.Run(1.5f);

            ProgressTests.Restart(dataPath);
            Boot();

            Assert.True(Group("SFX").Mute && Group("GUI").Mute);
            Assert.False(Group("Music").Mute);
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
        public void ALevelOpenedDirectlyPlaysItsMusicTrack()
        {
            Hooks();
            Engine.RegisterScene("Level03", "Assets/Scenes/Levels/Level03.unity", () => { });
            UnityEngine.SceneManagement.SceneManager.LoadScene("Level03", UnityEngine.SceneManagement.LoadSceneMode.Additive);
            Engine.Step();

            LoadManager.SaveCurrentlyLoadedLevel();

            Assert.Equal("Music/Caves", Fabric.Music);
        }

        [Fact]
        public void PauseMovesToThePausedSnapshotAndPausesSoundsUntilUnpaused()
        {
            Hooks();
            Messenger.Dispatch(new APauseUnpause { paused = true });
            Assert.Equal("Paused", Fabric.Snapshot);
            Assert.True(Fabric.IsPaused("SFX/World/Nugget/Pickup"));
            Assert.False(Fabric.IsPaused("Music/Forest"));

            Messenger.Dispatch(new APauseUnpause { paused = false });
            Assert.Equal("Unpaused", Fabric.Snapshot);
            Assert.False(Fabric.IsPaused("SFX/World/Nugget/Pickup"));
        }

        [Fact]
        public void AButtonClickPlaysItsAudioEvent()
        {
            Hooks();
            var go = new GameObject("btnPlay");
            go.AddComponent<BasicButton>().audioEvent = "GUI/ButtonClick";

            Engine.Click(go);
            Engine.Step(2);

            Assert.True(Fabric.IsPlaying("GUI/ButtonClick"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ThePlayerTouchingACoinOrAGoldenEggPlaysItsPickupSound()
        {
            Hooks();
            Pickup coin = MakePickup<Pickup>("Coin", new Vector3(0, 0, 0));
            GoldenEggPickup egg = MakePickup<GoldenEggPickup>("GoldenEgg", new Vector3(0, 0, 0));
            var player = new GameObject("Player") { tag = "Player" };
            player.AddComponent<BoxCollider2D>();
            player.AddComponent<Rigidbody2D>().isKinematic = true;

            Engine.Step(2);

            Assert.True(Fabric.IsPlaying("SFX/World/Nugget/Pickup"));
            Assert.True(Fabric.IsPlaying("SFX/World/GoldenEgg/Pickup", egg.gameObject));
            Assert.Empty(Engine.Exceptions);
        }

        private static T MakePickup<T>(string name, Vector3 position) where T : Pickup
        {
            var go = new GameObject(name);
            go.transform.position = position;
            go.AddComponent<BoxCollider2D>().isTrigger = true;
            go.AddComponent<Animation>().clip = new AnimationClip { name = "Spin", length = 1f, isLooping = true };
            T pickup = go.AddComponent<T>();
            pickup.activateOnKillObjects = new Transform[0];
            pickup.deactivateOnKillObjects = new Transform[0];
            pickup.OnEntityKill = new UnityEngine.Events.UnityEvent();
            return pickup;
        }

        [Fact]
        public void AStateChangePlaysTheCharactersStateSoundWithThePukeTypeForJumpAndWallStates()
        {
            Hooks();
            PlayerController player = MakePlayer();

            Messenger.Dispatch(new ACharacterAnimationStarted { character = player, id = CharacterID.Gilbert, state = CharacterStates.GilbertJumpEnd, pukeType = PukeType.Sticky });
            Messenger.Dispatch(new ACharacterAnimationStarted { character = player, id = CharacterID.Gilbert, state = CharacterStates.GilbertRun, pukeType = PukeType.Sticky });

            Assert.True(Fabric.IsPlaying("SFX/Characters/Gilbert/Jump_end/Sticky", player.gameObject));
            Assert.True(Fabric.IsPlaying("SFX/Characters/Gilbert/Run", player.gameObject));
        }

        [Fact]
        public void AFootstepAnimationEventPlaysTheFootstepOfTheGroundPuke()
        {
            Hooks();
            PlayerController player = MakePlayer();

            player.GetComponentInChildren<AnimatorEventSender>().CharacterEvent(CharacterAnimatorEvent.Footstep);
            Messenger.Dispatch(new AFootstep { character = player, characterID = CharacterID.Gilbert, groundPuke = PukeType.Fire });

            Assert.True(Fabric.IsPlaying("SFX/Characters/Gilbert/Footstep/None", player.gameObject));
            Assert.True(Fabric.IsPlaying("SFX/Characters/Gilbert/Footstep/Fire", player.gameObject));
        }

        [Fact]
        public void ThePukeLoopOfTheCurrentTypePlaysFromStartToStop()
        {
            Hooks();
            PlayerController player = MakePlayer();

            Messenger.Dispatch(new NTogglePlayerPuke { pukeType = PukeType.Rocket, isStarting = true });
            Assert.True(Fabric.IsPlaying("SFX/Characters/Gilbert/Puke/Rocket", player.gameObject));

            Messenger.Dispatch(new NTogglePlayerPuke { pukeType = PukeType.Rocket, isStarting = false });
            Assert.False(Fabric.IsPlaying("SFX/Characters/Gilbert/Puke/Rocket"));
        }

        private static PlayerController MakePlayer()
        {
            var go = new GameObject("Gilbert");
            go.AddComponent<BoxCollider2D>();
            go.AddComponent<Controller2D>();
            var body = new GameObject("Body");
            body.transform.SetParent(go.transform);
            body.AddComponent<Animator>();
            var puke = new GameObject("Puke");
            puke.transform.SetParent(go.transform);
            puke.AddComponent<PukeController>();
            var player = go.AddComponent<PlayerController>();
            body.AddComponent<AnimatorEventSender>();
            return player;
        }

        [Fact]
        public void TheTrailerMutesTheMixUntilATapTwoSecondsLater()
        {
            PlayedTutorial();
            Boot();
            Engine.Click(GameObject.Find("btnTrailer"));
            Engine.Run(0.5f);
            Assert.Equal("Muted", Fabric.Snapshot);

            Tap();
            Assert.Equal("Muted", Fabric.Snapshot);
            Engine.Run(2f);
            Tap();
            Assert.Equal("Unpaused", Fabric.Snapshot);
        }

        private static void Tap()
        {
            Engine.Touch(0, new Vector2(640, 360), true);
            Engine.Step();
            Engine.Touch(0, new Vector2(640, 360), false);
            Engine.Step();
        }

        [Fact]
        public void IntroCutsPlayTheirCinematicSound()
        {
            Hooks();
            Messenger.Dispatch(new AIntroCameraCut { cut = 3 });
            Assert.True(Fabric.IsPlaying("SFX/Cinematic/Intro/P03"));
        }
    }
}
