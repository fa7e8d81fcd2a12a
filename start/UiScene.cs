using Egg.UI;
using Egg.UI.Buttons;
using Egg.UI.Game;
using Egg.UI.Panels;
using Egg.UI.Panels.Score;
using UnityEngine;
using UnityEngine.UI;
using StartLevelStar = Egg.UI.Panels.StartLevel.Star;

namespace Start
{
    /// <summary>
    /// The UI scene: UIController on a Canvas root with every panel the code shows or looks up, the
    /// game UI and the menu buttons. UIController keeps its root when the scene unloads.
    /// </summary>
    public static class UiScene
    {
        public static void Build()
        {
            var root = Make.Object("UI", null, true);
            root.AddComponent<Canvas>();
            Transform ui = root.transform;

            Panel<PreloaderPanel>(ui).gameObject.AddComponent<Image>();

            var settings = Panel<SettingsPanel>(ui);
            // Shown over the pause panel, which keeps the game paused under it.
            settings.isClosingOtherPanels = false;
            Label(settings.transform, "Title", "settingsPanel.title");
            foreach (RadioButton radio in new[] { settings.btnLangEnglish, settings.btnLangNorwegian, settings.btnLangSpanish })
                radio.groupID = "language";
            settings.btnLangEnglish.label.text = "English";
            settings.btnLangNorwegian.label.text = "Norsk";
            settings.btnLangSpanish.label.text = "Español";
            Texts(settings.chkSound.label, "settingsPanel.sound");
            Texts(settings.chkMusic.label, "settingsPanel.music");
            Texts(settings.chkGameTimer.label, "settingsPanel.timer");
            Texts(settings.chkGhost.label, "settingsPanel.ghost");

            Label(Panel<InfoPanel>(ui).transform, "Title", "infoPanel.title");
            Panel<GameCenterPanel>(ui);
            Panel<PlayServicesPanel>(ui);

            var startLevel = Panel<StartLevelPanel>(ui);
            Label(startLevel.transform, "BestTime", "startLevelPanel.bestTime");
            Label(startLevel.btnPlay.transform, "Label", "startLevelPanel.play");
            for (int i = 0; i < 3; i++)
                startLevel.stars.Add(Make.Wire(Make.Ui<StartLevelStar>("Star" + (i + 1), startLevel.transform, -100 + i * 100, 100)));

            var pause = Panel<PauseGamePanel>(ui);
            Label(pause.transform, "Paused", "pausePanel.title");
            for (int i = 0; i < 3; i++) pause.eggs.Add(Make.Ui<GoldenEggUI>("Egg" + (i + 1), pause.transform));
            foreach (GoldenEggUI egg in pause.eggs) egg.gameObject.AddComponent<Animator>();

            var score = Make.Ui<ScorePanel>("ScorePanel", ui, 640, 360, 1280, 720);
            score.starLevelComplete = ScoreStar(score.transform, "starLevelComplete", Star.StarType.LevelComplete);
            score.starEgg = ScoreStar(score.transform, "starEgg", Star.StarType.Egg);
            score.starCoin = ScoreStar(score.transform, "starCoin", Star.StarType.Coin);
            Make.Wire(score);
            LevelUi.ScoreBalloons(score);

            var tutorial = Panel<InputTutorialPanel>(ui);
            tutorial.isClosingOtherPanels = false;
            tutorial.isIgnoringBackButton = true;
            // The arrows point outwards to turn and up (0) to jump.
            tutorial.arrowLeft.turnStateArrowRotation = 90f;
            tutorial.arrowRight.turnStateArrowRotation = 270f;
            Panel<StickyTutorialPanel>(ui);
            Panel<FramePanel>(ui);

            var game = Make.Ui<GameUI>("GameUI", ui, 640, 360, 1280, 720);
            game.btnPause = Make.Ui<BasicButton>("btnPause", game.transform, 580, 300, 80, 80);
            game.btnPause.gameObject.AddComponent<Image>();
            game.bossHeartPrefab = Make.Wire(Make.Prefab("BossHeart").AddComponent<BossHeartUI>());
            for (int i = 0; i < 3; i++)
            {
                var egg = Make.Ui<GoldenEggUI>("GoldenEgg" + (i + 1), game.transform, -560 + i * 60, 300, 50, 50);
                egg.gameObject.AddComponent<Animator>().AddState("Pieces", 0.5f);
                game.goldenEggs.Add(egg);
            }
            // The countdown is active in the scene, so its Awake has hidden its label before a
            // countdown first shows it.
            Make.Wire(game);

            var menu = Make.Ui<MenuUI>("MenuUI", ui, 640, 360, 1280, 720);
            menu.btnSettings = Button<BasicButton>("btnSettings", menu.transform, 580, -300);
            menu.btnGameCenter = Button<GameCenterIconButton>("btnGameCenter", menu.transform, 480, -300);
            menu.btnPlayServices = Button<PlayServicesIconButton>("btnPlayServices", menu.transform, 480, -300);
            menu.btnInfo = Button<BasicButton>("btnInfo", menu.transform, 380, -300);
            menu.btnTrailer = Button<BasicButton>("btnTrailer", menu.transform, -580, -300);

            foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = LayerMask.NameToLayer("UI");

            // Added last, as in the scene file: its Init indexes the panels above.
            root.AddComponent<UIController>().shaderVariants = new ShaderVariantCollection();
        }

        /// <summary>A panel over the whole screen, its buttons and labels wired as the inspector does.</summary>
        private static T Panel<T>(Transform ui) where T : BasePanel
        {
            return Make.Wire(Make.Ui<T>(typeof(T).Name, ui, 640, 360, 1280, 720));
        }

        private static Star ScoreStar(Transform panel, string name, Star.StarType type)
        {
            var star = Make.Ui<Star>(name, panel);
            star.type = type;
            return Make.Wire(star);
        }

        private static T Button<T>(string name, Transform parent, float x, float y) where T : BasicButton
        {
            var btn = Make.Ui<T>(name, parent, x, y, 80, 80);
            btn.gameObject.AddComponent<Image>();
            btn.animTarget = btn.transform;
            btn.audioEvent = "GUI/ButtonClick";
            return btn;
        }

        /// <summary>A text taken from the language data at the given path.</summary>
        private static void Label(Transform parent, string name, string textPath)
        {
            Texts(Make.Ui<Text>(name, parent, 0, 300, 400, 60), textPath);
        }

        private static void Texts(Text text, string textPath)
        {
            text.gameObject.AddComponent<TextDataFromJSON>().textPath = textPath;
        }
    }
}
