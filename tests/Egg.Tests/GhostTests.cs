using System.IO;
using Egg.Ghost;
using Egg.Manager;
using Egg.Managers;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Egg.Tests
{
    public class GhostTests : EngineTest
    {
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

        string GhostPath(string level, string ghost) { return Path.Combine(dataPath, "ghosts", level, ghost + ".ggg"); }

        [Fact]
        public void ALocalGhostIsSubmittedOnceSignedIn()
        {
            GhostFileManager.SaveLocalReplay("submit1", Run(0, 2, 4));
            GameServerManager.Init();
            GhostFileManager.SubmitReplay("submit1", 12.5f);

            Engine.Step(10);
            Assert.Single(Backend.Game.GhostsOf("submit1"));
            var (id, player, time) = Backend.Game.GhostsOf("submit1")[0];
            Assert.Equal(12.5f, time);
            Assert.Equal(File.ReadAllBytes(GhostPath("submit1", "local")), Backend.Game.Files[id]);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void A401ClearsTheSessionAndTheNextCallSignsInAgain()
        {
            GhostFileManager.SaveLocalReplay("submit2", Run(0, 1));
            GameServerManager.Init();
            GhostFileManager.SubmitReplay("submit2", 30f);
            Engine.Step(10);
            Assert.Single(Backend.Game.GhostsOf("submit2"));
            string firstPlayer = Backend.Game.GhostsOf("submit2")[0].player;

            Backend.Game.ExpireSessions();
            GhostFileManager.SubmitReplay("submit2", 20f);
            Engine.Step(10);
            Assert.Equal(30f, Backend.Game.GhostsOf("submit2")[0].time);

            GhostFileManager.SubmitReplay("submit2", 20f);
            Engine.Step(10);
            Assert.True(Backend.Game.GhostsOf("submit2").Exists(g => g.time == 20f));
            Assert.NotEqual(firstPlayer, Backend.Game.GhostsOf("submit2").Find(g => g.time == 20f).player);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ADownloadedGhostIsStoredAndRecordedInTheGhostFilesMap()
        {
            string id = Backend.Game.Keep("download1", "friend", 40f, Bytes(Run(3, 5, 7)));
            GhostFileManager.Init();
            GameServerManager.Init();
            GhostFileManager.DownloadReplay(id, "download1");

            Engine.Step(10);
            Assert.True(PlayerPrefs.HasKey("GhostFiles"));
            Assert.Equal(id, JSON.Parse(PlayerPrefs.GetString("GhostFiles"))["download1"]["friend"].Value);
            SerializerData.Timeline ghost = GhostFileManager.GetReplay("download1", id);
            Assert.Equal(new Vector3(6, 1, 0), ghost.GetPositionAt(1.5f).position);
            Assert.Equal(1, ghost.GetPositionAt(1.5f).animationState);
            Assert.True(ghost.GetPositionAt(1.5f).flipped);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AFailedDownloadWritesNothing()
        {
            string id = Backend.Game.Keep("download2", "friend", 40f, Bytes(Run(3, 5)));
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
