/*
 * Drives the game through the simulated engine and checks what it tells the audio middleware: the
 * music track, sounds playing on given objects, snapshot moves, pausing of the effects and mute on
 * the sound groups. Most checks read the lines the middleware prints and take the last match, so
 * each assertion sees only the newest call of its kind. The others ask the EventManager whether an
 * event is playing, some on a given object. Each test boots the game first with Ready or
 * BootAfterTheTutorial. It then clicks, taps or runs time before it asserts, because the game
 * reacts over frames and not at once.
 */
using Egg.Characters;
using Egg.Characters.Player;
using Egg.Managers;
using Egg.Messages;
using Egg.UI;
using Egg.UI.Panels;
using Fabric;
using SollaVik;
using UnityEngine;
using Xunit;
using static Egg.Tests.PlayTests;

namespace Egg.Tests
{
    /// <summary>Music, sound events, mix snapshots and the sound settings, as the audio middleware is told them.</summary>
    public class AudioTests : EngineTest
    {
        private static EventManager Fabric { get { return EventManager.Instance; } }

        /// <summary>
        /// Clicks, then runs the engine for wait seconds (1.5 by default), so the panel change and
        /// any sound the click starts have happened before the next assertion.
        /// </summary>
        private static void Click(GameObject target, float wait = 1.5f)
        {
            Engine.Click(target);
            Engine.Run(wait);
        }

        private static void Click(string name, float wait = 1.5f) { Click(GameObject.Find(name), wait); }

        /// <summary>
        /// Takes the GroupComponent on the child of that name under the FabricManager object. A
        /// name with no such child makes Find give null, and the GetComponent call then throws.
        /// </summary>
        private static GroupComponent Group(string name) { return FabricManager.Instance.transform.Find(name).GetComponent<GroupComponent>(); }

        /// <summary>The music track the game started last.</summary>
        private string Music { get { return LastPrinted("Fabric: PostEvent Music/"); } }

        /// <summary>The mix snapshot the game moved to last, and the time it took.</summary>
        private string Snapshot { get { return LastPrinted("Fabric: TransitionToSnapshot "); } }

        /// <summary>The game's last pause or unpause of the sound effects.</summary>
        private string LastPause { get { return System.Array.FindLast(Printed, l => l == "Fabric: PauseSound SFX" || l == "Fabric: UnpauseSound SFX")?.Substring("Fabric: ".Length); } }

        [Fact]
        public void TheMenuPlaysMenuMusicEachLevelItsTrackAndMusicWithNoTrackTheDefault()
        {
            Ready(dataPath);
            Assert.Equal("Forest", Music);

            // Pauses, waits a second for the panel, then leaves for the main menu and allows 3
            // seconds for the menu scene to start its music.
            Click(Game.btnPause.gameObject, 1f);
            Click(Pause.btnMainMenu.gameObject, 3f);
            Assert.Equal("Menu", Music);

            // As the tutorial sends it once the player is past x 240.
            Messenger.Dispatch(new ATriggerMusic());
            // No Engine.Run comes between the dispatch and this check, so the test expects the
            // message to post its track at once.
            Assert.Equal("Laboratorium", Music);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void StateChangesPlayTheStateSoundWithTheGroundPukeForJumps()
        {
            PlayerController player = Ready(dataPath);
            Tap(true);
            Assert.True(Fabric.IsPlaying("SFX/Characters/Gilbert/Run", player.gameObject));

            // RunTo takes an x coordinate; the jump starts at x 5.3 and the 0.6 seconds that
            // follow give it time to land.
            RunTo(player, 5.3f);
            Tap(true, 0.3f);
            Engine.Run(0.6f);
            // The player lands on the puke of its own jump.
            Assert.True(Fabric.IsPlaying("SFX/Characters/Gilbert/Jump_end/Normal", player.gameObject));
        }

        [Fact]
        public void TheRocketsPukeLoopPlaysUntilItsCountdownEnds()
        {
            PlayerController player = Ready(dataPath);
            PlayTests.ToTheRocket(player);
            Engine.Run(0.5f);
            Assert.True(Fabric.IsPlaying("SFX/Characters/Gilbert/Puke/Rocket", player.gameObject));

            // After 3.5 seconds in all, the rocket's puke loop must have stopped, on the player or
            // on any other object.
            Engine.Run(3f);
            Assert.False(Fabric.IsPlaying("SFX/Characters/Gilbert/Puke/Rocket"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ThePlayerTouchingACoinOrAGoldenEggPlaysItsPickupSound()
        {
            Ready(dataPath, "level_03");
            GameObject egg = GameObject.Find("Golden Egg 0");
            Tap(true);
            // Runs until half a unit past the coin's x, so the coin has been touched by then. The
            // golden egg's sound is checked on the egg's own object.
            RunTo(PlayerController.instance, Start.LevelScenes.CoinAt.x + 0.5f);

            Assert.True(Fabric.IsPlaying("SFX/World/Nugget/Pickup"));
            Assert.True(Fabric.IsPlaying("SFX/World/GoldenEgg/Pickup", egg));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PauseMovesToThePausedSnapshotAndPausesSoundsUntilContinued()
        {
            Ready(dataPath);
            Click(Game.btnPause.gameObject, 1f);
            Assert.StartsWith("Paused ", Snapshot);
            Assert.Equal("PauseSound SFX", LastPause);
            // Only the effects group pauses; the music keeps playing under the paused snapshot.
            Assert.DoesNotContain("Fabric: PauseSound Music", Printed);

            Click(Pause.btnContinue.gameObject);
            Assert.StartsWith("Unpaused ", Snapshot);
            Assert.Equal("UnpauseSound SFX", LastPause);
        }

        [Fact]
        public void TheTrailerOpensInTheBrowserAndMutesTheMixUntilATapTwoSecondsLater()
        {
            BootAfterTheTutorial(dataPath);
            Click("btnTrailer", 0.5f);
            Assert.Equal("http://game-site.example/trailer/", LastPrinted("InAppBrowser: open "));
            Assert.StartsWith("Muted ", Snapshot);

            // A tap at once leaves the mix muted; only a tap two seconds later unmutes it.
            Tap(true);
            Assert.StartsWith("Muted ", Snapshot);
            Engine.Run(2f);
            Tap(true);
            Assert.StartsWith("Unpaused ", Snapshot);
        }

        [Fact]
        public void TurningSoundOffMutesEverySoundGroupAtOnceAndAfterARestart()
        {
            BootAfterTheTutorial(dataPath);
            Click("btnSettings");
            Click("chkSound", 1f);
            Assert.True(Group("SFX").Mute && Group("GUI").Mute);
            // The sound toggle mutes effects and interface sounds but never the music group.
            Assert.False(Group("Music").Mute);
            Click("btnClose");

            // Restarts and boots again with 3 seconds to settle, so the mute must come back from
            // the saved setting and not from the state still in memory.
            Restart(dataPath);
            Start.Scenes.Boot();
            Engine.Run(3f);

            Assert.True(Group("SFX").Mute && Group("GUI").Mute);
            Assert.False(Group("Music").Mute);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
