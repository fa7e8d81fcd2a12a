/*
 * A logo panel whose hide also fades its background Image and deactivates the GameObject only when
 * that fade finishes. Init sets scaled-time tweens before base.Init runs. HideComplete is emptied
 * so the base hide does not deactivate the object early, and the fade's completion deactivates it,
 * then invokes the caller's callback.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Egg.UI.Panels
{
    public class SollaVikLogoPanel : BasePanel
    {
        private Image _bg;

        public override void Init()
        {
            _isTimescaleIndependent = false;

            base.Init();

            _bg = GetComponent<Image>();
        }

        public override void Hide(float delay = 0, System.Action callbackHideComplete = null)
        {
            base.Hide(delay);

            _bg.DOKill();
            // The fade starts 0.2 s after the hide delay; with a delay of 0 it runs from 0.2 s to
            // 0.8 s.
            _bg.DOFade(0, 0.6f).SetEase(Ease.OutQuad).SetDelay(delay + 0.2f).SetUpdate(_isTimescaleIndependent).OnComplete(() =>
            {
                CustomHideComplete(callbackHideComplete);
            });
        }

        protected override void HideComplete()
        {
            //do nothing
            //BasePanel HideComplete call deactivates the gameobject
            //but a parenting callback must be triggered first
        }

        private void CustomHideComplete(System.Action callbackHideComplete = null)
        {
            //now deactivate the gameobject
            gameObject.SetActive(false);

            if (callbackHideComplete != null)
            {
                callbackHideComplete();
            }
        }
    }
}
