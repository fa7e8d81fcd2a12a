/*
 * Checks that progress which reaches the save through posted scores and manager calls is written,
 * combined and kept after a restart. Enter loads a level's scene as the current level, and Post
 * dispatches the score message that the game sends at a level's end. The saved JSON in PlayerPrefs
 * is read again on each access through Saved, SavedLevel and SavedAchievements, so the tests check
 * what was written and not the managers' memory. Each test starts the managers it needs with their
 * Init calls before it acts.
 */
using System.Linq;
using Egg.Characters;
using Egg.Managers;
using Egg.Messages;
using SimpleJSON;
using SollaVik;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Egg.Tests
{
    /// <summary>The player's progress: the save, level unlocks, stats, achievements and language.</summary>
    public class ProgressTests : EngineTest
    {
        /// <summary>The level's scene is open, and the game takes the level from it as it does for a level scene loaded directly.</summary>
        internal static void Enter(string levelID)
        {
            LevelData level;
            // Fails the test at once for an unknown level id.
            Assert.True(LevelDataManager.GetLevelData(levelID, out level));
            // The empty callback only lets the engine load the scene by its name from the level's
            // path.
            Engine.RegisterScene(level.sceneID, "Assets/Scenes/Levels/" + level.sceneID + ".unity", () => { });
            SceneManager.LoadScene(level.sceneID);
            // Marks the loaded scene's level as current, and later posts count toward it.
            LoadManager.SaveCurrentlyLoadedLevel();
        }

        internal static void Post(float time, int stars = 0, int coins = 0, int eggs = 0, bool secret = false)
        {
            // duration is set one second above the score time so that the two totals can be told
            // apart.
            Messenger.Dispatch(new NPostScore { timeScore = time, duration = time + 1, numStars = stars, numCoins = coins, numGoldenEggs = eggs, hasFoundSecret = secret });
        }

        internal static JSONNode Saved { get { return JSON.Parse(PlayerPrefs.GetString("settingsData")); } }

        internal static JSONNode SavedLevel(string levelID)
        {
            // Linear search through the saved levels; it returns null when the level has no entry.
            JSONArray levels = Saved["stats"]["levelStats"]["saveDataPerLevel"].AsArray;
            for (int i = 0; i < levels.Count; i++)
                if (levels[i]["levelID"].Value == levelID) return levels[i];
            return null;
        }

        internal static string[] SavedAchievements
        {
            get
            {
                JSONArray list = Saved["stats"]["achievementStats"].AsArray;
                // Ids come in the order the save stores them.
                return Enumerable.Range(0, list.Count).Select(i => list[i]["achievementID"].Value).ToArray();
            }
        }

        [Fact]
        public void AFreshStartOpensOnlyTheTutorialUntilItIsFinished()
        {
            SaveManager.Init();

            Assert.False(SaveManager.hasPlayedFirstLevel);
            Assert.Equal("GBR", Saved["settings"]["language"].Value);
            // A fresh save holds only the tutorial's level entry.
            Assert.Equal(1, Saved["stats"]["levelStats"]["saveDataPerLevel"].Count);
            Assert.True(SavedLevel("tutorial")["isActivated"].AsBool);

            Enter("tutorial");
            Post(30f);
            Restart(dataPath);
            Assert.True(SaveManager.hasPlayedFirstLevel);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PostedScoresKeepTheBestsAddUpTotalsAndSurviveARestart()
        {
            SaveManager.Init();
            Enter("level_01");
            Post(42.5f, stars: 2, coins: 30, eggs: 3, secret: true);
            Post(45f, stars: 1, coins: 40, eggs: 1);
            Post(40.25f, stars: 3, coins: 10, eggs: 2);
            // The analytics timing is given in milliseconds: 40.25 s becomes 40250.
            Assert.Contains("GoogleAnalytics: timing LevelComplete/level_01/40250/CompleteTime", Printed);

            Restart(dataPath);
            SaveManager.Init();

            JSONNode level = SaveManager.GetLevelData("level_01");
            // Bests are taken field by field across the three posts, 42.5, 45 and 40.25 s: the
            // lowest time, 3 stars, 40 coins, 3 eggs and the secret.
            Assert.Equal(40.25f, SaveManager.GetHighscoreTime(level));
            Assert.Equal(3, SaveManager.GetNumStars(level));
            Assert.Equal(40, SaveManager.GetNumCoins(level));
            Assert.Equal(3, SaveManager.GetNumEggs(level));
            Assert.True(SaveManager.GetHasFoundSecret(level));
            Assert.True(SaveManager.GetIsActivated(level));
            Assert.Equal(3, SaveManager.GetNumPlayThroughs(level));
            // The totals add every post: coins 30+40+10, eggs 3+1+2 and stars 2+1+3. Playtime adds
            // the durations 43.5+46+41.25, which are 130.75.
            Assert.Equal(80, SaveManager.GetStatNumCoins());
            Assert.Equal(6, SaveManager.GetStatNumEggs());
            Assert.Equal(6, SaveManager.GetStatNumStars());
            Assert.Equal(1, SaveManager.GetStatNumSecretsFound());
            Assert.Equal(130.75f, SaveManager.GetStatTotalPlayDuration(), 3);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheNextLevelOpensOnlyWhenItsRequiredLevelAndStarsAreMet()
        {
            bool secrets = false;
            SaveManager.Init();
            // Before the tutorial is finished, the check opens no level.
            SaveManager.CheckUnlockNewLevel(ref secrets);
            Assert.False(SaveManager.GetIsActivated(SaveManager.GetLevelData("level_01")));

            Enter("tutorial");
            Post(30f, stars: 3);
            SaveManager.CheckUnlockNewLevel(ref secrets);
            Assert.False(secrets);
            Assert.True(SaveManager.GetIsActivated(SaveManager.GetLevelData("level_01")));
            Assert.False(SaveManager.CheckLevelRequiredComplete("supersecret_rocket"));

            foreach (string id in new[] { "level_01", "level_02", "level_03", "aunt_boss" })
            {
                Enter(id);
                Post(30f, stars: 1);
                SaveManager.CheckUnlockNewLevel(ref secrets);
            }
            Assert.True(secrets);
            Assert.True(SaveManager.CheckLevelRequiredComplete("supersecret_rocket"));
            Assert.False(SaveManager.GetIsActivated(SaveManager.GetLevelData("supersecret_rocket")), "8 stars needed, 7 won");

            // The post goes to aunt_boss, the level entered last. Its best rises from 1 to 2
            // stars, which brings the sum to 8.
            Post(29f, stars: 2);
            SaveManager.CheckUnlockNewLevel(ref secrets);
            Restart(dataPath);
            // The unlock has been saved and is still there after the restart.
            Assert.True(SaveManager.GetIsActivated(SaveManager.GetLevelData("supersecret_rocket")));
            Assert.False(SaveManager.GetIsActivated(SaveManager.GetLevelData("supersecret_clouds")));
        }

        [Fact]
        public void AResetLevelIsWipedAndProgressAfterAResetOrAnOverwriteIsSaved()
        {
            SaveManager.Init();
            Enter("level_01");
            Post(40f, stars: 2, coins: 5, eggs: 1);
            // The saved entry of level_01 is cleared; its best time becomes -1.
            SaveManager.ResetLevel(1);
            JSONNode level = SavedLevel("level_01");
            Assert.Equal(-1f, level["highscoreTime"].AsFloat);
            Assert.Equal(0, level["numStars"].AsInt + level["numCoins"].AsInt + level["numEggs"].AsInt + level["numPlayThroughs"].AsInt);

            SaveManager.ResetSaveData();
            // level_01 is still the current level, so this post refills it after the reset.
            Post(50f, coins: 3);
            Restart(dataPath);
            Assert.Equal(50f, SaveManager.GetHighscoreTime(SaveManager.GetLevelData("level_01")));
            Assert.Equal(3, SaveManager.GetStatNumCoins());

            Enter("level_01");
            SaveManager.OverwriteSaveData(Saved);
            Post(45f, coins: 4);
            Restart(dataPath);
            Assert.Equal(45f, SaveManager.GetHighscoreTime(SaveManager.GetLevelData("level_01")));
            // Posts after the overwrite add to the loaded save: 3 coins plus 4 make 7, and 45 s
            // beats the best of 50 s.
            Assert.Equal(7, SaveManager.GetStatNumCoins());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void KillsAndCompletionistCountsStartOverOnEachLevelLoad()
        {
            StatsManager.Init();
            Enemy a = new GameObject("A").AddComponent<Enemy>(), b = new GameObject("B").AddComponent<Enemy>();
            Messenger.Dispatch(new NEnemyKilled { enemy = a });
            // A second kill of the same enemy is not counted again.
            Messenger.Dispatch(new NEnemyKilled { enemy = a });
            Assert.Equal(1, StatsManager.numEnemiesKilledOnCurrentLevel);
            Assert.False(StatsManager.isAllEnemiesKilled);
            Messenger.Dispatch(new NEnemyKilled { enemy = b });
            Assert.True(StatsManager.isAllEnemiesKilled);

            // A level load resets the kill count, and isAllEnemiesKilled then depends on the
            // elements registered after the load.
            Messenger.Dispatch(new NLevelLoaded());
            Assert.Equal(0, StatsManager.numEnemiesKilledOnCurrentLevel);
            Messenger.Dispatch(new NRegisterCompletionistElement { type = CompletionistTypes.Enemy });
            Assert.False(StatsManager.isAllEnemiesKilled);
            Messenger.Dispatch(new NEnemyKilled { enemy = b });
            Assert.True(StatsManager.isAllEnemiesKilled);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AchievementsFireAtTheirThresholdsAndAreStoredOnce()
        {
            SaveManager.Init();
            AchievementManager.Init();
            Enter("level_01");
            Post(61f, stars: 2, coins: 1);
            Messenger.Dispatch(new NPlayerStandingStill { duration = 59.9f });
            // Just short of each threshold: 61 s, 2 stars, one coin and 59.9 s of standing still
            // earn nothing.
            Assert.Empty(SavedAchievements);

            Post(59f, stars: 3, coins: 0);
            // A second qualifying post adds no second copy of an achievement.
            Post(70f, stars: 3, coins: 0);
            Messenger.Dispatch(new NPlayerStandingStill { duration = 60f });
            Assert.Equal(new[] { "HighScoreMaster", "StarMaster", "NoNuggets", "StandingStill" }, SavedAchievements);

            Enter("supersecret_clouds");
            Post(70f, stars: 1, coins: 2000, eggs: 100);
            // The four earlier achievements stay first; the new ones are added after them.
            Assert.Equal(new[] { "NuggetMaster", "EggMaster", "GameMaster2" }, SavedAchievements.Skip(4).ToArray());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ChangingTheLanguageChangesTheTitlesAndIsKeptInTheSave()
        {
            TextManager.Init(Languages.GBR);
            Assert.Equal("The Laboratory", TextManager.GetLevelTitle("tutorial"));

            TextManager.LoadNewLanguage(Languages.NOR);
            Assert.Equal("Laboratoriet", TextManager.GetLevelTitle("tutorial"));
            Assert.Equal("NOR", Saved["settings"]["language"].Value);

            Restart(dataPath);
            // The language stored in the save wins over the one passed to Init.
            TextManager.Init(Languages.GBR);
            Assert.Equal(Languages.NOR, TextManager.currentLanguage);
            Assert.Equal("Dype grotter", TextManager.GetLevelTitle("level_03"));
        }
    }
}
