/*
 * Checks what the start-up build check and the licence nag show, by booting the game through the
 * engine harness and reading which ExpireBuild status object is active. Boot steps three frames
 * after loading, so the check has its answer before anything is read. The no-connection test swaps
 * the proxy's reply for the licence host and puts the normal one back in finally, so later tests
 * meet the usual server.
 */
using Egg.Managers;
using Servers;
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Egg.Tests
{
    public class CheckTests : EngineTest
    {
        /// <summary>The game started as the player starts it, a few frames on: the build check has its answer.</summary>
        static ExpireBuild Boot()
        {
            Scenes.Boot();
            Engine.Step(3);
            return Object.FindObjectOfType<ExpireBuild>();
        }

        [Fact]
        public void TheBuildServerFindsTheBuildInvalid()
        {
            ExpireBuild check = Boot();
            Assert.True(check.invalid.activeSelf);
            // Exactly one status object may be active, so the other three are checked off
            // together.
            Assert.False(check.valid.activeSelf || check.validating.activeSelf || check.noConnection.activeSelf);
        }

        [Fact]
        public void WithoutTheBuildServerTheCheckShowsNoConnection()
        {
            // The proxy answers for the build server as for a host it cannot reach.
            Backend.Proxy.Serve(LicenceServer.Host, request => new Response { Status = 502 });
            try
            {
                ExpireBuild check = Boot();
                Assert.True(check.noConnection.activeSelf);
                Assert.False(check.invalid.activeSelf || check.valid.activeSelf || check.validating.activeSelf);
            }
            finally { Backend.Proxy.Serve(LicenceServer.Host, new LicenceServer().Answer); }
        }

        [Fact]
        public void TheLicenceIsRefusedAndTheNagShowsOnALevelLoad()
        {
            PlayTests.BootAfterTheTutorial(dataPath);
            Assert.False(GameServerManager.IsLisenced);
            // The nag is absent right after boot, so its later appearance comes from the level
            // load.
            Assert.Null(GameObject.Find("SplashScreen"));

            LoadManager.LoadGame(LevelDataManager.GetLevelData(1));
            Engine.Run(2f);
            Assert.True(SceneManager.GetSceneByName("Level01").isLoaded);
            Assert.NotNull(GameObject.Find("SplashScreen"));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
