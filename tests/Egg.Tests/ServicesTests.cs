using System.Linq;
using Egg.Managers;
using Egg.Messages;
using SollaVik;
using UnityEngine;
using Xunit;

namespace Egg.Tests
{
    /// <summary>The game service (sign-in, leaderboards, achievements) and the rate-us popup.</summary>
    public class ServicesTests : EngineTest
    {
        private static UM_GameServiceManager Service { get { return UM_GameServiceManager.Instance; } }

        [Fact]
        public void StartSignsInAndANewBestTimeIsSubmittedInMilliseconds()
        {
            GameServerManager.Init();
            Engine.Step(2);
            Assert.True(Service.IsConnected);

            SaveManager.Init();
            ProgressTests.Enter("level_01");
            ProgressTests.Post(12.5f);
            ProgressTests.Post(13f);
            Assert.False(ProgressTests.SavedLevel("level_01")["isSubmitted"].AsBool);
            Engine.Step(2);

            Assert.Equal(new long[] { 12500 }, Service.GetLeaderboard("eggggg.level_01").SubmittedScores);
            Assert.True(ProgressTests.SavedLevel("level_01")["isSubmitted"].AsBool);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void APlayerWhoSignedOutIsNotSignedInAgain()
        {
            GameServerManager.Init();
            Engine.Step(2);
            GameServerManager.Disconnect();

            Restart(dataPath);
            GameServerManager.Init();
            SaveManager.Init();
            ProgressTests.Enter("level_01");
            ProgressTests.Post(12.5f);
            Engine.Step(5);

            Assert.False(Service.IsConnected);
            Assert.Empty(Service.GetLeaderboard("eggggg.level_01").SubmittedScores);
            Assert.False(ProgressTests.SavedLevel("level_01")["isSubmitted"].AsBool);
        }

        [Fact]
        public void LeaderboardAndAchievementsWhileSignedOutSignInFirstThenOpen()
        {
            GameServerManager.SavePlayerDisconnect();
            GameServerManager.Init();
            GameServerManager.ShowLeaderboard("level_02");
            Assert.Null(Service.OpenedView);
            Engine.Step(2);
            Assert.Equal("leaderboard:eggggg.level_02", Service.OpenedView);

            GameServerManager.Disconnect();
            GameServerManager.ShowAchievements();
            Engine.Step(2);
            Assert.Equal("achievements", Service.OpenedView);
        }

        [Fact]
        public void AchievementsReachTheServiceWhenSignedInOrAtTheNextSignIn()
        {
            SaveManager.Init();
            AchievementManager.Init();
            GameServerManager.Init();
            Engine.Step(2);
            Messenger.Dispatch(new NPoolFull());
            Assert.Equal(new[] { "eggggg.FullPool" }, Service.UnlockedAchievements);

            GameServerManager.Disconnect();
            Messenger.Dispatch(new NPlayerStandingStill { duration = 60f });
            Assert.Single(Service.UnlockedAchievements);

            Restart(dataPath);
            SaveManager.Init();
            GameServerManager.Init();
            GameServerManager.ShowAchievements();
            Engine.Step(2);
            Assert.Equal(new[] { "eggggg.StandingStill" }, Service.UnlockedAchievements);
            var saved = ProgressTests.Saved["stats"]["achievementStats"];
            Assert.True(saved[0]["isSubmitted"].AsBool && saved[1]["isSubmitted"].AsBool);
        }

        [Theory]
        [InlineData(MNDialogResult.REMIND, "Remind")]
        [InlineData(MNDialogResult.DECLINED, "Declined")]
        public void TheRatePopupIsNotShownAgainAfterAnAnswer(MNDialogResult choice, string hit)
        {
            MobileNativeRateUs.Choice = choice;
            GameServerManager.AskForReview();
            Engine.Step(2);
            GameServerManager.AskForReview();
            Engine.Step(2);

            Assert.Equal(1, MobileNativeRateUs.ShownCount);
            Assert.Contains("event RatePopup/" + hit + "//-1", GoogleAnalytics.Client.Hits);
        }
    }
}
