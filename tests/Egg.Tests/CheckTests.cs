using Egg.Managers;
using Egg.Messages;
using SollaVik;
using Start;
using UnityEngine;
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
            Assert.False(check.valid.activeSelf || check.validating.activeSelf || check.noConnection.activeSelf);
        }

        [Fact]
        public void WithoutTheBuildServerTheCheckShowsNoConnection()
        {
            Backend.Proxy.Stop();
            try
            {
                ExpireBuild check = Boot();
                Assert.True(check.noConnection.activeSelf);
                Assert.False(check.invalid.activeSelf || check.valid.activeSelf || check.validating.activeSelf);
            }
            finally { Backend.Proxy.Start(); }
        }

        [Fact]
        public void TheLicenceIsRefusedAndTheNagShowsOnRespawn()
        {
            GameServerManager.Init();
            PukeBucketManager.Init();
            Engine.Step(2);
            Assert.False(GameServerManager.IsLisenced);
            Assert.Null(GameObject.Find("SplashScreen"));

            Messenger.Dispatch(new CRestoreStartPositions());
            Assert.NotNull(GameObject.Find("SplashScreen"));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
