/*
 * Drives the ghost-replay feature end to end through the engine harness. The tests cover recording
 * the player's run, saving and submitting the best local ghost, replaying a saved ghost beside the
 * player, and downloading ghosts from the game backend. Timelines are built by hand with Run and
 * serialized with Bytes into the format the backend keeps. Ready and PlayToTheGoalAndRetry walk
 * the game through the post-tutorial boot, level 1 and the score panel. One test swaps the game
 * server behind the backend proxy and puts the shared one back in a finally block, since the proxy
 * outlives a single test.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Egg.Characters;
using Egg.Characters.Player;
using Egg.Ghost;
using Egg.Manager;
using Egg.Managers;
using Egg.Messages;
using Egg.UI;
using Egg.UI.Game;
using Egg.UI.Panels;
using SimpleJSON;
using SollaVik;
using Start;
using UnityEngine;
using Xunit;
using static Egg.Tests.PlayTests;

namespace Egg.Tests
{
    public class GhostTests : EngineTest
    {
        /// <summary>
        /// Sample i sits at time i with x taken from the arguments, so Run(3, 5, 7) puts x=5 at
        /// time 1. Odd samples are flipped and animationState equals the index, which lets tests
        /// tell interpolated values from stepped ones.
        /// </summary>
        static SerializerData.Timeline Run(params float[] xs)
        {
            var timeline = new SerializerData.Timeline(xs.Length);
            for (int i = 0; i < xs.Length; i++)
                timeline.Add(i, new SerializerData.GhostData { position = new Vector3(xs[i], 1, 0), rotation = 90, flipped = i % 2 == 1, animationState = i });
            return timeline;
        }

        static byte[] Bytes(SerializerData.Timeline timeline)
        {
            var stream = new MemoryStream();
            new GameDataSerializer().Serialize(stream, timeline);
            return stream.ToArray();
        }

        /// <summary>
        /// The player's own ghost is named local and downloaded ones by their id, all under
        /// dataPath/ghosts/&lt;level&gt;.
        /// </summary>
        string GhostPath(string level, string ghost) { return Path.Combine(dataPath, "ghosts", level, ghost + ".ggg"); }

        /// <summary>Level 1 loaded after the tutorial, the player warped in.</summary>
        PlayerController Ready(bool showGhost = false)
        {
            BootAfterTheTutorial(dataPath, showGhost);
            LoadManager.LoadGame(LevelDataManager.GetLevelData(1));
            return WarpedIn();
        }

        static PlayerController WarpedIn()
        {
            LevelLoaded();
            // The extra 1.1 s lets the warp-in finish before the test acts.
            Engine.Run(1.1f);
            return PlayerController.instance;
        }

        /// <summary>Runs to the goal; the score panel's retry posts the score and plays again.</summary>
        static PlayerController PlayToTheGoalAndRetry(PlayerController player)
        {
            PlayToTheGoal(player);
            // The 3 s wait gives the score panel time to come up with its retry button.
            Engine.Run(3f);
            Engine.Click(Score.btnRetry.gameObject);
            return WarpedIn();
        }

        /// <summary>Moves the game timer on, as minutes of play would (its clock has no setter).</summary>
        static void SetGameTime(float seconds)
        {
            // _time is private on the timer held by the GameUI in the scene, so it is written
            // through reflection.
            typeof(GameTimer).GetField("_time", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Object.FindObjectOfType<GameUI>().gameTimer, seconds);
        }

        /// <summary>
        /// Samples are not taken on every step, so the loop checks only steps that added one. Each
        /// new sample must match the body's position, z rotation, mirrored scale and state, and the
        /// game time it was stamped with.
        /// </summary>
        [Fact]
        public void TheRunIsRecordedFromTheFirstTapUntilFiveMinutesAndDroppedPastTen()
        {
            PlayerController player = Ready();
            GhostManager ghosts = GhostManager.instance;
            Transform body = player.animator.transform;
            Engine.Run(0.5f);
            Assert.Null(ghosts.recording);

            Tap(true);
            bool flipped = false;
            for (int i = 0; i < 90; i++)
            {
                // Releasing after 30 steps lets the player turn, so the run includes flipped
                // samples.
                if (i == 30) Tap(false);
                int count = ghosts.recording.times.Count;
                Engine.Step();
                if (ghosts.recording.times.Count == count) continue;
                SerializerData.GhostData sample = ghosts.recording.samples[ghosts.recording.times.Count - 1];
                Assert.Equal(UIController.instance.GetCurrentGameTime(), ghosts.recording.times[ghosts.recording.times.Count - 1]);
                Assert.Equal(body.position, sample.position);
                Assert.Equal(body.rotation.eulerAngles.z, sample.rotation);
                Assert.Equal(body.lossyScale.x < 0, sample.flipped);
                Assert.Equal(player.currentState.value, sample.animationState);
                flipped |= sample.flipped;
            }
            Assert.True(flipped);
            Assert.True(ghosts.recording.times.Count > 20);
            Engine.Run(2f);
            Assert.Equal(CharacterStates.GilbertWallIdle, player.currentState);

            // From 299.9 s, ten steps cross the five-minute mark. The 30 steps after it must add
            // nothing, while the recording object lives on until ten minutes have passed.
            SetGameTime(299.9f);
            Engine.Step(10);
            int atFiveMinutes = ghosts.recording.times.Count;
            Engine.Step(30);
            Assert.Equal(atFiveMinutes, ghosts.recording.times.Count);

            SetGameTime(600.1f);
            Engine.Step();
            Assert.Null(ghosts.recording);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ANewBestSavesTheLocalGhostAndSubmitsItAndASlowerRunKeepsIt()
        {
            // The first finished run is a new best: the local ghost file is written, and the same
            // bytes sit among the backend's files.
            PlayerController player = PlayToTheGoalAndRetry(Ready());
            byte[] best = File.ReadAllBytes(GhostPath("level_01", "local"));
            SerializerData.Timeline run = GhostFileManager.GetLocalReplay("level_01");
            Assert.Equal(LevelScenes.Start.x, run.samples[0].x, 1);
            Assert.True(run.samples[run.samples.Count - 1].x > LevelScenes.GoalAt.x - 1.5f);
            Assert.Contains(Backend.Game.Files.Values, f => f.SequenceEqual(best));

            // The listener is added after the first run, so only the second run's score is
            // collected.
            var posted = new List<NPostScore>();
            Messenger.AddListener<NPostScore>(posted.Add);
            // The tap and pauses before the run make it slower than the saved best.
            Tap(true);
            Engine.Run(0.5f);
            Tap(false);
            Engine.Run(0.5f);
            PlayToTheGoalAndRetry(player);
            Assert.False(Assert.Single(posted).newBest);
            Assert.Equal(best, File.ReadAllBytes(GhostPath("level_01", "local")));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void WithTheGhostSettingOnTheNextPlayShowsTheSavedRunInStepWithTheTimer()
        {
            // Four samples at 0 to 3 s, with x = 0, 2, 4, 6.
            SerializerData.Timeline saved = Run(0, 2, 4, 6);
            GhostFileManager.SaveLocalReplay("level_01", saved);
            Ready(showGhost: true);
            Transform ghost = GhostManager.instance.transform.Find("GhostTracker");
            Assert.False(ghost.gameObject.activeSelf);

            Tap(true);
            // The tracker shows from the first tap on.
            Assert.True(ghost.gameObject.activeSelf);
            for (int i = 0; i < 200; i++)
            {
                Engine.Step();
                SerializerData.GhostData at = saved.GetPositionAt(UIController.instance.GetCurrentGameTime());
                Assert.Equal(at.position, ghost.position);
                // A flipped sample mirrors the tracker with an x scale of -1.
                Assert.Equal(at.flipped ? -1 : 1, ghost.localScale.x);
            }
            // By the end of 200 steps the ghost rests on the last sample.
            Assert.Equal(new Vector3(6, 1, 0), ghost.position);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void WithTheGhostSettingOffNoGhostShows()
        {
            GhostFileManager.SaveLocalReplay("level_01", Run(0, 2, 4, 6));
            Ready(showGhost: false);
            Tap(true);
            Engine.Run(1f);
            Assert.False(GhostManager.instance.transform.Find("GhostTracker").gameObject.activeSelf);
        }

        [Fact]
        public void A401ClearsTheSessionAndTheNextCallSignsInAgain()
        {
            // A separate server is put behind the proxy, so its sessions and files start empty.
            var server = new Servers.GameServer();
            Backend.Proxy.Serve(Servers.GameServer.Host, server.Answer);
            try
            {
                GhostFileManager.SaveLocalReplay("submit2", Run(0, 1));
                GameServerManager.Init();
                GhostFileManager.SubmitReplay("submit2", 30f);
                Engine.Step(10);
                Assert.Single(server.Files);

                // Over half an hour on, a restarted server knows no session: the game's next call gets code 401.
                Engine.Run(2200f);
                server = new Servers.GameServer();
                Backend.Proxy.Serve(Servers.GameServer.Host, server.Answer);
                // This submit meets the 401: the session is dropped and no file arrives.
                GhostFileManager.SubmitReplay("submit2", 20f);
                Engine.Step(10);
                Assert.Empty(server.Files);

                // The repeated call signs in again and uploads.
                GhostFileManager.SubmitReplay("submit2", 20f);
                Engine.Step(10);
                Assert.Single(server.Files);
                Assert.Empty(Engine.Exceptions);
            }
            finally { Backend.Proxy.Serve(Servers.GameServer.Host, Backend.Game.Answer); }
        }

        [Fact]
        public void ADownloadedGhostIsStoredAndRecordedInTheGhostFilesMapAndARefreshFetchesItAgain()
        {
            // Keep stores the bytes under level_04 as friend and returns their id.
            string id = Backend.Game.Keep("level_04", "friend", Bytes(Run(3, 5, 7)));
            GhostFileManager.Init();
            GameServerManager.Init();
            GhostFileManager.DownloadReplay(id, "level_04");

            Engine.Step(10);
            Assert.True(PlayerPrefs.HasKey("GhostFiles"));
            // GhostFiles holds JSON keyed by level, then by ghost name, so level_04 and friend
            // lead to the id.
            Assert.Equal(id, JSON.Parse(PlayerPrefs.GetString("GhostFiles"))["level_04"]["friend"].Value);
            SerializerData.Timeline ghost = GhostFileManager.GetReplay("level_04", id);
            // At 1.5 s the position lies halfway between x=5 and x=7, giving 6, while state and
            // flip come from the sample at 1 s.
            Assert.Equal(new Vector3(6, 1, 0), ghost.GetPositionAt(1.5f).position);
            Assert.Equal(1, ghost.GetPositionAt(1.5f).animationState);
            Assert.True(ghost.GetPositionAt(1.5f).flipped);

            File.Delete(GhostPath("level_04", id));
            Restart(dataPath);
            GhostFileManager.Init();
            GameServerManager.Init();
            // RefreshLocalFiles is private and is invoked directly; it must fetch the ghost whose
            // file was deleted.
            typeof(GhostFileManager).GetMethod("RefreshLocalFiles", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            Engine.Step(10);
            Assert.True(File.Exists(GhostPath("level_04", id)));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AFailedDownloadWritesNothing()
        {
            string id = Backend.Game.Keep("download2", "friend", Bytes(Run(3, 5)));
            // Removing the id from the backend's files makes the download fail.
            Backend.Game.Files.TryRemove(id, out _);
            GhostFileManager.Init();
            GameServerManager.Init();
            GhostFileManager.DownloadReplay(id, "download2");

            Engine.Step(10);
            Assert.False(Directory.Exists(Path.Combine(dataPath, "ghosts", "download2")));
            Assert.False(PlayerPrefs.HasKey("GhostFiles"));
        }
    }
}
