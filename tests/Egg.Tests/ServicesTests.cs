/*
 * Checks the game service sign-in, score and achievement submission, and the rate-us popup through
 * the lines these services print, plus the flags they leave in the save. Restart(dataPath) starts
 * again with the same save folder, so state carried from one launch to the next can be checked.
 */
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

        /// <summary>The scores the service took, as it printed them.</summary>
        private string[] Submitted { get { return Printed.Where(l => l.StartsWith("UM_GameServiceManager: submit score ") && !l.EndsWith("not signed in")).ToArray(); } }

        /// <summary>The achievements the service unlocked, from the given printed line on.</summary>
        private string[] Unlocked(int from = 0) { return Printed.Skip(from).Where(l => l.StartsWith("UM_GameServiceManager: achievement ") && l.EndsWith(" unlocked")).ToArray(); }

        [Fact]
        public void StartSignsInAndANewBestTimeIsSubmittedInMilliseconds()
        {
            // Two steps let the sign-in finish before the connection is checked.
            GameServerManager.Init();
            Engine.Step(2);
            Assert.True(Service.IsConnected);

            SaveManager.Init();
            ProgressTests.Enter("level_01");
            // 12.5 is the best time and the slower 13 does not replace it. Nothing is sent until
            // the next steps, which is why isSubmitted is still false here.
            ProgressTests.Post(12.5f);
            ProgressTests.Post(13f);
            Assert.False(ProgressTests.SavedLevel("level_01")["isSubmitted"].AsBool);
            Engine.Step(2);

            // 12.5 seconds is sent as 12500 milliseconds to the level's leaderboard.
            Assert.Equal(new[] { "UM_GameServiceManager: submit score 12500 to eggggg.level_01" }, Submitted);
            Assert.True(ProgressTests.SavedLevel("level_01")["isSubmitted"].AsBool);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void APlayerWhoSignedOutIsNotSignedInAgain()
        {
            GameServerManager.Init();
            Engine.Step(2);
            // The sign-out survives the restart, and even after five steps nothing is sent and the
            // level stays unsubmitted.
            GameServerManager.Disconnect();

            Restart(dataPath);
            GameServerManager.Init();
            SaveManager.Init();
            ProgressTests.Enter("level_01");
            ProgressTests.Post(12.5f);
            Engine.Step(5);

            Assert.False(Service.IsConnected);
            Assert.Empty(Submitted);
            Assert.False(ProgressTests.SavedLevel("level_01")["isSubmitted"].AsBool);
        }

        [Fact]
        public void AchievementsReachTheServiceWhenSignedInOrAtTheNextSignIn()
        {
            SaveManager.Init();
            AchievementManager.Init();
            GameServerManager.Init();
            Engine.Step(2);
            Messenger.Dispatch(new NPoolFull());
            // While signed in, the achievement is unlocked as soon as its message is dispatched,
            // with no step needed.
            Assert.Equal(new[] { "UM_GameServiceManager: achievement eggggg.FullPool unlocked" }, Unlocked());

            GameServerManager.Disconnect();
            Messenger.Dispatch(new NPlayerStandingStill { duration = 60f });
            // Signed out, the standing-still achievement is earned but not sent, so only one
            // unlock is printed.
            Assert.Single(Unlocked());

            // Lines printed before the restart are skipped, so only the unlock made on the new
            // sign-in is counted.
            int restart = Printed.Length;
            Restart(dataPath);
            SaveManager.Init();
            GameServerManager.Init();
            GameServerManager.ShowAchievements();
            Engine.Step(2);
            Assert.Equal(new[] { "UM_GameServiceManager: achievement eggggg.StandingStill unlocked" }, Unlocked(restart));
            var saved = ProgressTests.Saved["stats"]["achievementStats"];
            // Both achievements are marked submitted in the save, the one sent at once and the one
            // sent later.
            Assert.True(saved[0]["isSubmitted"].AsBool && saved[1]["isSubmitted"].AsBool);
        }

        [Theory]
        [InlineData(MNDialogResult.REMIND, "Remind")]
        [InlineData(MNDialogResult.DECLINED, "Declined")]
        public void TheRatePopupIsNotShownAgainAfterAnAnswer(MNDialogResult choice, string hit)
        {
            // Sets the answer the rate popup returns. The popup is asked for twice, and after the
            // first answer it must not show again.
            MobileNativeRateUs.Choice = choice;
            GameServerManager.AskForReview();
            Engine.Step(2);
            GameServerManager.AskForReview();
            Engine.Step(2);

            Assert.Single(Printed, l => l.StartsWith("MobileNativeRateUs: answered "));
            // Each answer is reported to analytics as a RatePopup event, named by the answer, with
            // -1 as its value.
            Assert.Contains("GoogleAnalytics: event RatePopup/" + hit + "//-1", Printed);
        }
    }
}
