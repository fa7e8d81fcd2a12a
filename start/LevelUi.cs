using Egg.AnimatorUtilities;
using Egg.UI;
using Egg.UI.Panels;
using Egg.UI.Panels.Score;
using UnityEngine;

namespace Start
{
    /// <summary>
    /// What the UI scene's score panel holds for a finished level to be counted: each star's
    /// balloon with the clip events the star counts on, the paths the added seconds and the
    /// secret's balloon fly along, the secret's letter on its balloon, and the panel's show list
    /// with the stars, the secret and the buttons.
    /// </summary>
    public static class LevelUi
    {
        public static void ScoreBalloons(ScorePanel panel)
        {
            foreach (Star star in new[] { panel.starLevelComplete, panel.starEgg, panel.starCoin }) Balloon(star);
            panel.secret.movementSpline.AddSplineNode();
            panel.secret.movementSpline.AddSplineNode().transform.localPosition = new Vector3(0f, 300f, 0f);
            // The letter is drawn on the secret's balloon, so it shows only with it.
            panel.secret.lblBalloonLetter.transform.SetParent(panel.secret.balloon.transform, false);
            foreach (Component part in new Component[] { panel.starLevelComplete, panel.starEgg, panel.starCoin, panel.secret, panel.btnRetry, panel.btnMenu, panel.btnLeaderboards, panel.btnNext })
                panel.elements.Add(new BasePanelAnimData { type = BasePanelAnimData.PanelAnimType.Custom, customTarget = (RectTransform)part.transform });
        }

        /// <summary>
        /// A star's balloon inflates through the steps the star counts on, or flies away when the
        /// star is missed; either way its clip ends with ScoreBalloonAnimationComplete.
        /// </summary>
        private static void Balloon(Star star)
        {
            Animator balloon = star.balloonAnim;
            balloon.gameObject.AddComponent<AnimatorEventSender>().target = star.gameObject;
            balloon.AddState("Hidden", 0f);
            balloon.AddState("Inflate", 2f);
            AnimatorEvent[] steps = { AnimatorEvent.ScoreBalloonStep2, AnimatorEvent.ScoreBalloonStep3, AnimatorEvent.ScoreBalloonStep4, AnimatorEvent.ScoreBalloonStep5, AnimatorEvent.ScoreBalloonStep6 };
            for (int i = 0; i < steps.Length; i++) balloon.AddEvent("Inflate", 0.3f * (i + 1), "SimpleEvent", steps[i]);
            balloon.AddEvent("Inflate", 2f, "SimpleEvent", AnimatorEvent.ScoreBalloonAnimationComplete);
            balloon.AddState("FlyAway", 1f);
            balloon.AddEvent("FlyAway", 1f, "SimpleEvent", AnimatorEvent.ScoreBalloonAnimationComplete);
            balloon.gameObject.SetActive(false);
            star.splineAddedTime.AddSplineNode().transform.localPosition = new Vector3(0f, -100f, 0f);
            star.splineAddedTime.AddSplineNode().transform.position = new Vector3(640f, 420f, 0f);
        }
    }
}
