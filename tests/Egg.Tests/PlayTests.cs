using Egg.Characters;
using Egg.Characters.Player;
using Egg.Managers;
using Egg.Messages;
using Egg.UI;
using Egg.UI.Panels;
using SollaVik;
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

namespace Egg.Tests
{
    public class PlayTests : EngineTest
    {
        private readonly ITestOutputHelper output;

        public PlayTests(ITestOutputHelper output) { this.output = output; }

        private static void TestUi()
        {
            RectTransform root = Make.Object("UI", null, true).GetComponent<RectTransform>();
            root.gameObject.AddComponent<Canvas>();
            root.gameObject.AddComponent<UIController>().shaderVariants = new ShaderVariantCollection();
            Make.Wire(Make.Ui<PreloaderPanel>("PreloaderPanel", root));
            Make.Wire(Make.Ui<InputTutorialPanel>("InputTutorialPanel", root));
            Make.Wire(Make.Ui<SettingsPanel>("SettingsPanel", root));
            LevelUi.ScorePanel(root);
            LevelUi.PausePanel(root);
            LevelUi.GameUi(root);
            Make.Wire(Make.Ui<MenuUI>("MenuUI", root));
        }

        private PlayerController StartLevel(int index = 1)
        {
            Scenes.RegisterAll();
            Engine.RegisterScene("UI", "Assets/Scenes/UI.unity", TestUi);
            Engine.RegisterScene("Audio", "Assets/Scenes/Audio.unity", () => Make.Add<Fabric.FabricManager>("Fabric"));
            SceneManager.LoadScene("Main");
            Engine.Step();
            LoadManager.LoadPersistentScenes(new GameObject("host").AddComponent<Egg.Helpers.AudioListenerHelper>(), null);
            Engine.Run(1f);
            LoadManager.LoadGame(LevelDataManager.GetLevelData(index));
            Engine.Run(3f);
            for (int i = 0; i < SceneManager.sceneCount; i++) output.WriteLine(SceneManager.GetSceneAt(i).name);
            foreach (var e in Engine.Exceptions) output.WriteLine(e.ToString());
            return PlayerController.instance;
        }

        private static void Tap(bool right, float seconds = 0.1f)
        {
            Vector2 at = new Vector2(right ? 960f : 320f, 360f);
            Engine.Touch(0, at, true);
            Engine.Run(seconds);
            Engine.Touch(0, at, false);
            Engine.Step();
        }

        private void Trace(PlayerController p, float seconds)
        {
            for (int i = 0; i < seconds * 10; i++)
            {
                Engine.Run(0.1f);
                var c = p.controller.collisions;
                output.WriteLine(Time.time.ToString("0.0") + " " + p.transform.position + " " + p.currentState.name + " v" + p.velocity + " b" + c.below + " l" + c.left + " r" + c.right);
            }
        }

        private static void RunTo(PlayerController p, float x)
        {
            for (int i = 0; i < 600 && p.transform.position.x < x; i++) Engine.Step();
        }

        [Fact]
        public void Explore()
        {
            PlayerController p = StartLevel();
            Tap(true);
            RunTo(p, 10.5f);
            Tap(true, 0.3f);
            Trace(p, 2.5f);
            var panel = UIController.instance.GetPanel<ScorePanel>();
            for (int i = 0; i < 12; i++)
            {
                output.WriteLine(Time.time.ToString("0.0") + " active " + panel.gameObject.activeSelf + " time " + panel.txtScoreTime.text + " best " + panel.txtBestScoreTime.text + " coins " + panel.starCoin.counter.labelValue.text + " eggs " + panel.starEgg.counter.labelValue.text + " +" + panel.starEgg.lblAddedTime.text + " +" + panel.starCoin.lblAddedTime.text);
                Engine.Run(0.5f);
            }
            output.WriteLine(PlayerPrefs.GetString("settingsData"));
            foreach (var e in Engine.Exceptions) output.WriteLine(e.ToString());
        }

        [Fact]
        public void StartALevel()
        {
            PlayerController player = StartLevel();
            Assert.NotNull(player);
            output.WriteLine(player.transform.position + " " + player.currentState + " " + PlayerController.instance.controller.collisions.below);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
