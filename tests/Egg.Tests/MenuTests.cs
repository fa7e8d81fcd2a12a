/*
 * Boots the game through its start scenes and clicks through the main menu as a player would,
 * finding active objects by name. Played prepares save data by writing level progress, saving and
 * restarting, so the next boot reads it as an earlier session. Settings and level stats are
 * checked in the saved JSON through ProgressTests.Saved, and sounds through the audio event
 * manager.
 */
using System.Linq;
using Egg.Managers;
using Egg.Messages;
using Egg.UI;
using Egg.UI.Panels;
using Egg.UI.Panels.Level;
using SimpleJSON;
using SollaVik;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Egg.Tests
{
    /// <summary>Starting the game: the logo, the persistent scenes, the main menu, its panels and the level map.</summary>
    public class MenuTests : EngineTest
    {
        /// <summary>The given levels were finished in an earlier session (one star each), as the save keeps them.</summary>
        private void Played(params string[] levelIDs)
        {
            foreach (string id in levelIDs)
            {
                // Each level is activated with a best time of 31.5 s.
                JSONNode level = SaveManager.GetLevelData(id);
                SaveManager.SetIsActivated(level, true);
                level["highscoreTime"].AsFloat = 31.5f;
                // A lone level gets two stars and several get one each; the start-panel test reads
                // those two.
                level["numStars"].AsInt = levelIDs.Length == 1 ? 2 : 1;
            }
            bool reveal = false;
            // CheckUnlockNewLevel activates the level after the finished ones, which is why
            // level_01 is open after the tutorial.
            SaveManager.CheckUnlockNewLevel(ref reveal);
            SaveManager.Save();
            // Restart makes the next Boot load the saved data as a new session would.
            Restart(dataPath);
        }

        /// <summary>Starts the game and lets it run past the logo to the menu.</summary>
        private static void Boot(float seconds = 3f)
        {
            Start.Scenes.Boot();
            Engine.Run(seconds);
        }

        private static void Click(string name, float wait = 1.5f)
        {
            // GameObject.Find returns only active objects, so a hidden or missing button fails the
            // assert with its name.
            GameObject target = GameObject.Find(name);
            Assert.True(target != null, "no active " + name);
            Engine.Click(target);
            Engine.Run(wait);
        }

        private static T Shown<T>() where T : Component { return Object.FindObjectOfType<T>(); }

        private static string[] Texts<T>() where T : Component
        {
            return Shown<T>().GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
        }

        private static LevelButton Level(string levelID) { return Shown<LevelMenu>().levelButtons.First(b => b.levelID == levelID); }

        private static JSONNode SavedSettings { get { return ProgressTests.Saved["settings"]; } }

        [Fact]
        public void AColdStartWithNoSaveShowsTheLogoThenStartsTheTutorial()
        {
            Start.Scenes.Boot();
            // One step in, the logo panel is up.
            Engine.Step();
            Assert.NotNull(Shown<SollaVikLogoPanel>());

            Engine.Run(3f);

            Assert.NotNull(UIController.instance);
            // UIController lives in the DontDestroyOnLoad scene, so later scene loads do not
            // remove it.
            Assert.Equal("DontDestroyOnLoad", UIController.instance.gameObject.scene.name);
            Assert.True(SceneManager.GetSceneByName("Audio").isLoaded);
            // A first start goes straight to the tutorial: the Game scene loads and Main does not.
            Assert.False(SceneManager.GetSceneByName("Main").isLoaded);
            Assert.True(SceneManager.GetSceneByName("Game").isLoaded);
            Assert.Equal("tutorial", LoadManager.currentLevel.levelID);
            Assert.Null(Shown<SollaVikLogoPanel>());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AfterTheTutorialTheMenuShowsTheMapAndTheStartLevelPanelStartsALevel()
        {
            Played("tutorial");
            Boot();

            Assert.Null(Shown<SollaVikLogoPanel>());
            Assert.NotNull(Shown<MenuUI>());
            Assert.True(Level("tutorial").GetComponent<Button>().interactable);
            Assert.True(Level("level_01").GetComponent<Button>().interactable);
            // level_02 stays locked, as only the tutorial is finished.
            Assert.False(Level("level_02").GetComponent<Button>().interactable);

            Click("tutorial");
            var panel = Shown<StartLevelPanel>();
            Assert.Equal("1: THE LABORATORY", panel.lblTitle.text);
            // 31.5 s shows as 00:31, with the half second dropped.
            Assert.Equal("00:31", panel.lblHighscoreTime.text);
            Assert.Equal(2, panel.stars.Count(s => s.face.gameObject.activeSelf));

            Click("btnPlay");
            Assert.Equal("tutorial", LoadManager.currentLevel.levelID);
            Assert.True(SceneManager.GetSceneByName("Game").isLoaded);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ALockedLevelAnswersWithItsLockedMessage()
        {
            // Even with the tutorial, level_01 to level_03 and aunt_boss played, the rocket stays
            // locked.
            Played("tutorial", "level_01", "level_02", "level_03", "aunt_boss");
            int locked = 0;
            Boot();
            // The count starts after boot, so only the click below is counted.
            Messenger.AddListener<AMenuClickLockedLevel>(msg => locked++);

            Assert.True(Level("supersecret_rocket").isLocked);
            Click("supersecret_rocket");

            Assert.Equal(1, locked);
            Assert.Null(Shown<StartLevelPanel>());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void SettingsAreSavedWhenThePanelHidesAndTheLanguageChangesTheTexts()
        {
            Played("tutorial");
            Boot();
            Click("btnSettings");
            Assert.Contains("Settings", Texts<SettingsPanel>());

            // Short waits keep the panel open between toggles.
            Click("chkSound", 0.1f);
            Click("chkMusic", 0.1f);
            Click("chkGameTimer", 0.1f);
            Click("chkGhost");
            Assert.True(Fabric.FabricManager.Instance.transform.Find("Music").GetComponent<Fabric.GroupComponent>().Mute);
            // Music mutes at once, but the save keeps the old value until the panel hides.
            Assert.True(SavedSettings["playMusic"].AsBool);

            Click("btnClose");
            Assert.Null(Shown<SettingsPanel>());
            // Sound and music were on and turn off; the timer and ghost were off and turn on.
            Assert.False(SavedSettings["playSound"].AsBool);
            Assert.False(SavedSettings["playMusic"].AsBool);
            Assert.True(SavedSettings["showGameTimer"].AsBool);
            Assert.True(SavedSettings["showGhost"].AsBool);

            Click("btnSettings");
            Click("btnLangNorwegian");
            // Choosing Norwegian retranslates the open panel and saves NOR.
            Assert.Contains("Innstillinger", Texts<SettingsPanel>());
            Assert.Equal("NOR", SavedSettings["language"].Value);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AButtonClickPlaysItsSoundAndTheBackKeyClosesTheTopPanelAndQuitsFromTheMainMenu()
        {
            Played("tutorial");
            Boot();
            Click("btnInfo");
            Assert.True(Fabric.EventManager.Instance.IsPlaying("GUI/ButtonClick"));
            Assert.Contains("Info", Texts<InfoPanel>());

            Start.Program.Command(new[] { "key", "Escape" });
            Engine.Run(1f);
            Assert.Null(Shown<InfoPanel>());
            // Closing the top panel must not also quit.
            Assert.False(Application.quitRequested);

            // With no panel open, the next Escape requests quit at once, without the engine
            // running.
            Start.Program.Command(new[] { "key", "Escape" });
            Assert.True(Application.quitRequested);
        }

        [Fact]
        public void ThePlayServicesPanelSignsInAndOpensLeaderboardsAndAchievements()
        {
            Played("tutorial");
            Boot();
            Click("btnPlayServices");
            Assert.NotNull(Shown<PlayServicesPanel>());

            Click("btnSignInOut");
            // After the sign-in/out button the game is not connected; opening leaderboards
            // connects it again.
            Assert.False(GameServerManager.IsConnectedToGameServices);
            Click("btnLeaderboards");
            Assert.True(GameServerManager.IsConnectedToGameServices);
            // The panel's request shows up as a printed line and is read back by its prefix.
            Assert.Equal("leaderboards", LastPrinted("UM_GameServiceManager: show "));
            Click("btnAchievements");
            Assert.Equal("achievements", LastPrinted("UM_GameServiceManager: show "));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheUnlockAllSequenceOpensEveryLevelInTheSaveAndOnTheMap()
        {
            Played("tutorial");
            Boot();
            // The four unlock buttons are clicked in order, with short waits between them.
            for (int i = 0; i < 4; i++) Click("btnUnlock" + i, 0.1f);

            foreach (LevelButton btn in Shown<LevelMenu>().levelButtons)
                Assert.True(btn.gameObject.activeInHierarchy && !btn.isLocked, btn.levelID);
            JSONArray saved = ProgressTests.Saved["stats"]["levelStats"]["saveDataPerLevel"].AsArray;
            Assert.Equal(LevelDataManager.GetLevelCount(), saved.Count);
            for (int i = 0; i < saved.Count; i++) Assert.True(saved[i]["isActivated"].AsBool);

            int jumps = 0;
            // Jumps are counted from the rocket click on.
            Messenger.AddListener<AMiniGilbertJump>(msg => jumps++);
            Click("supersecret_rocket");
            Assert.Equal("16: ROCKET", Shown<StartLevelPanel>().lblTitle.text);
            // The walk from the tutorial lands once on each of the 15 buttons to it, with no jump in place.
            Engine.Run(10f);
            Assert.Equal(15, jumps);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
