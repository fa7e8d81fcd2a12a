using Egg.AnimatorUtilities;
using Egg.UI;
using Egg.UI.Buttons;
using Egg.UI.Game;
using Egg.UI.Panels;
using Egg.UI.Panels.Score;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// The parts of the UI scene a level plays with, each under the UI root as the scene holds
    /// them: the game UI (timers, coin counter, golden eggs, pause button), the score panel with
    /// its three balloon stars and the pause panel.
    /// </summary>
    public static class LevelUi
    {
        public static GameUI GameUi(RectTransform root)
        {
            GameUI ui = Make.Wire(Make.Ui<GameUI>("GameUI", root));
            ui.gameTimer.transform.localPosition = new Vector3(0f, 320f, 0f);
            ui.btnPause.transform.localPosition = new Vector3(580f, 300f, 0f);
            ui.bossHeartPrefab = Make.Wire(Make.Prefab("BossHeart").AddComponent<BossHeartUI>());
            for (int i = 0; i < 3; i++) ui.goldenEggs.Add(GoldenEgg(ui.transform, i));
            return ui;
        }

        public static ScorePanel ScorePanel(RectTransform root)
        {
            ScorePanel panel = Make.Wire(Make.Ui<ScorePanel>("ScorePanel", root));
            Balloon(panel.starLevelComplete, Star.StarType.LevelComplete);
            Balloon(panel.starEgg, Star.StarType.Egg);
            Balloon(panel.starCoin, Star.StarType.Coin);
            panel.secret.movementSpline.AddSplineNode();
            foreach (Component part in new Component[] { panel.starLevelComplete, panel.starEgg, panel.starCoin, panel.secret, panel.btnRetry, panel.btnMenu, panel.btnLeaderboards, panel.btnNext })
                panel.elements.Add(new BasePanelAnimData { type = BasePanelAnimData.PanelAnimType.Custom, customTarget = (RectTransform)part.transform });
            return panel;
        }

        public static PauseGamePanel PausePanel(RectTransform root)
        {
            PauseGamePanel panel = Make.Wire(Make.Ui<PauseGamePanel>("PauseGamePanel", root));
            for (int i = 0; i < 3; i++) panel.eggs.Add(GoldenEgg(panel.transform, i));
            return panel;
        }

        private static GoldenEggUI GoldenEgg(Transform parent, int index)
        {
            GoldenEggUI egg = Make.Ui<GoldenEggUI>("GoldenEgg " + (index + 1), parent, -560f + index * 60f, 300f, 50f, 60f);
            egg.gameObject.AddComponent<Animator>();
            return egg;
        }

        /// <summary>
        /// A star's balloon: it inflates through the steps the star counts on, or flies away when
        /// the star is missed; either way its clip ends with ScoreBalloonAnimationComplete.
        /// </summary>
        private static void Balloon(Star star, Star.StarType type)
        {
            star.type = type;
            star.gameObject.name = "Star " + type;
            star.balloonAnim.gameObject.AddComponent<AnimatorEventSender>().target = star.gameObject;
            Animator balloon = star.balloonAnim;
            balloon.AddState("Hidden", 0f);
            balloon.AddState("Inflate", 2f);
            AnimatorEvent[] steps = { AnimatorEvent.ScoreBalloonStep2, AnimatorEvent.ScoreBalloonStep3, AnimatorEvent.ScoreBalloonStep4, AnimatorEvent.ScoreBalloonStep5, AnimatorEvent.ScoreBalloonStep6 };
            for (int i = 0; i < steps.Length; i++) balloon.AddEvent("Inflate", 0.3f * (i + 1), "SimpleEvent", steps[i]);
            balloon.AddEvent("Inflate", 2f, "SimpleEvent", AnimatorEvent.ScoreBalloonAnimationComplete);
            balloon.AddState("FlyAway", 1f);
            balloon.AddEvent("FlyAway", 1f, "SimpleEvent", AnimatorEvent.ScoreBalloonAnimationComplete);
            star.balloonAnim.gameObject.SetActive(false);
            star.splineAddedTime.AddSplineNode().transform.localPosition = new Vector3(0f, -100f, 0f);
            star.splineAddedTime.AddSplineNode().transform.position = new Vector3(640f, 420f, 0f);
        }
    }
}
