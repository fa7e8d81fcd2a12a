using Egg.Managers;
using Egg.Messages;
using SollaVik;
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Egg.Tests
{
    public class CheckTests : EngineTest
    {
        static ExpireBuild LoadExpireBuild()
        {
            Engine.RegisterScene("Main", "Assets/Scenes/Main.unity", () => Checks.AddExpireBuild(null));
            SceneManager.LoadScene("Main");
            Engine.Step();
            return Object.FindObjectOfType<ExpireBuild>();
        }

        [Fact]
        public void TheBuildServerFindsTheBuildInvalid()
        {
            ExpireBuild check = LoadExpireBuild();
            Assert.True(check.validating.activeSelf);

            Assert.True(Backend.Until(() => !check.validating.activeSelf));
            Assert.True(check.invalid.activeSelf);
            Assert.False(check.valid.activeSelf);
            Assert.False(check.noConnection.activeSelf);
        }

        [Fact]
        public void WithoutTheBuildServerTheCheckShowsNoConnection()
        {
            Backend.Proxy.Stop();
            try
            {
                ExpireBuild check = LoadExpireBuild();
                Assert.True(Backend.Until(() => check.noConnection.activeSelf));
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
