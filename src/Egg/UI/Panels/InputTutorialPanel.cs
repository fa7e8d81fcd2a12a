/*
 * Shows a left and a right tutorial arrow while the player learns the controls, and hides itself
 * once both sides have been used enough. While showing, it listens for left and right input
 * messages, counts each one, and drives the arrows through Turn, Pressed and Jump states, moving a
 * pressed arrow to Jump after the player's jump-apex time. An AutoHide coroutine waits
 * autoHideWaitDuration seconds, then keeps waiting until both counters reach minimumClicksEachSide
 * before calling Hide. Show and hide timing hangs on zero-distance DOLocalMoveX tweens whose start
 * and complete callbacks fire the panel hooks.
 */
using DG.Tweening;
using Egg.Characters.Player;
using Egg.Messages;
using Egg.UI.Panels.Tutorial;
using SollaVik;
using System.Collections;
using UnityEngine;

namespace Egg.UI.Panels
{
    public class InputTutorialPanel : BasePanel
    {
        /// <summary>
        /// Number of seconds before AutoHide starts checking the click counters.
        /// </summary>
        public float autoHideWaitDuration = 15;
        [Tooltip("The number of clicks that occurs on each side before the panel gets hidden")]
        public int minimumClicksEachSide = 5;

        public TutorialArrow arrowLeft;
        public TutorialArrow arrowRight;

        private bool _isSetToAutoHide = true;
        private bool _isSetToLarge;

        /// <summary>
        /// These count every input message, key down and key up alike, so one full press adds 2;
        /// they are reset only in Init.
        /// </summary>
        private int _rightClickCounter;
        private int _leftClickCounter;

        public override void Init()
        {
            base.Init();

            arrowLeft.Init();
            arrowRight.Init();

            _rightClickCounter = 0;
            _leftClickCounter = 0;
        }

        public void SetAutoHide(bool isAutoHide = true)
        {
            _isSetToAutoHide = isAutoHide;

            // Coroutines are started and stopped by name, so this string stops any earlier
            // AutoHide run; the isActiveAndEnabled check avoids starting a coroutine on an
            // inactive object, which Unity refuses.
            StopCoroutine("AutoHide");
            if (isActiveAndEnabled && _isSetToAutoHide)
            {
                StartCoroutine("AutoHide");
            }
        }

        public void SetLargeSize(bool isLargeSize)
        {
            _isSetToLarge = isLargeSize;
        }

        public void OnEnable()
        {
            SetAutoHide(_isSetToAutoHide);

            StopCoroutine("AutoHide");
            if (_isSetToAutoHide)
            {
                StartCoroutine("AutoHide");
            }
        }

        public void OnDisable()
        {
            StopCoroutine("AutoHide");
        }

        /// <summary>
        /// Show or hides the UI of any given single input to show.
        /// </summary>
        /// <param name="isLeft">If set to <c>true</c> is the left button otherwise the right button.</param>
        /// <param name="isEnabled">If set to <c>true</c> set the given side of input to be shown.</param>
        /// <param name="isAnimating">If set to <c>true</c> force the input to play an Show or Hide animation.</param>
        public void ToggleButtonGameObject(bool isLeft, bool isEnabled, bool isAnimating= true)
        {
            if (isLeft)
            {
                if (arrowLeft == null)
                {
                    return;
                }

                arrowLeft.gameObject.SetActive(isEnabled);

                if(isAnimating)
                {
                    if (isEnabled)
                    {
                        arrowLeft.Show(0, _isSetToLarge);
                    }
                    else
                    {
                        arrowLeft.Hide(0);
                    }
                }
            }
            else
            {
                if (arrowRight == null)
                {
                    return;
                }

                arrowRight.gameObject.SetActive(isEnabled);

                if(isAnimating)
                {
                    if (isEnabled)
                    {
                        arrowRight.Show(0, _isSetToLarge);
                    }
                    else
                    {
                        arrowRight.Hide(0);
                    }
                }
            }
        }

        protected override void ShowTween(float delay)
        {
            // Input listeners are added on show and removed in HideStart, so clicks are only
            // handled between those points.
            Messenger.AddListener<CTriggerRightInput>(RightInput);
            Messenger.AddListener<CTriggerLeftInput>(LeftInput);

            // time equals delay, so the tween lasts exactly tweenDuration: with a delay of 0.3 it
            // starts at 0.3 s and lasts 0.6 s. It moves to the current x, so the panel stays put
            // and only the timing and callbacks matter.
            float tweenDuration = 0.6f;
            float time = delay;

            //moves the origin of the movement to occur at time specified to match all the other panel tweens
            transform.DOKill();

            // Both arrows are reset to Turn before showing, so a Pressed or Jump state from the
            // previous run is not carried over.
            arrowLeft.ResetState(TutorialArrow.ButtonState.Turn);
            arrowRight.ResetState(TutorialArrow.ButtonState.Turn);

            arrowLeft.Show(delay, _isSetToLarge);
            arrowRight.Show(delay, _isSetToLarge);

            transform.DOLocalMoveX(transform.localPosition.x, tweenDuration + delay - time)
                .SetDelay(time)
                .SetUpdate( true )
                .OnStart(ShowStart)
                .OnComplete(ShowComplete);
        }

        protected override void HideStart()
        {
            base.HideStart();

            // The arrows are hidden again with no delay once the hide actually begins.
            arrowLeft.Hide(0);
            arrowRight.Hide(0);

            StopCoroutine("AutoHide");

            Messenger.RemoveListener<CTriggerRightInput>(RightInput);
            Messenger.RemoveListener<CTriggerLeftInput>(LeftInput);
        }

        protected override void HideTween(float delay)
        {
            float tweenDuration = 0.6f;

            transform.DOKill();

            arrowLeft.Hide(delay);
            arrowRight.Hide(delay);

            // A zero-length tween delayed by 0.6 s plus delay: HideStart fires when it starts and
            // HideComplete right after, giving the arrows time to hide first. Example: a delay of
            // 0.2 puts HideStart at 0.8 s.
            transform.DOLocalMoveX(transform.localPosition.x, 0f)
                .SetDelay(tweenDuration + delay)
                .SetUpdate( true )
                .OnStart(HideStart)
                .OnComplete(HideComplete);
        }

        protected override void HideComplete()
        {
            base.HideComplete();
            // Re-arms auto-hide for the next showing, undoing any earlier SetAutoHide(false).
            _isSetToAutoHide = true;
        }

        private IEnumerator AutoHide()
        {
            yield return new WaitForSeconds(autoHideWaitDuration);

            // Polled once per frame; if the player never reaches the count on both sides, the
            // panel stays up.
            while (_rightClickCounter < minimumClicksEachSide || _leftClickCounter < minimumClicksEachSide)
            {
                yield return null;
            }

            Hide();
        }

        private IEnumerator RightJumpCoroutine()
        {
            // If the arrow is still Pressed after the player's time to jump apex, it switches to
            // Jump; if it has left Pressed by then, it is left unchanged.
            yield return new WaitForSeconds(PlayerController.instance.timeToJumpApex);
            if (arrowRight.State == TutorialArrow.ButtonState.Pressed)
            {
                arrowRight.SetState(TutorialArrow.ButtonState.Jump);
            }
        }

        private IEnumerator LeftJumpCoroutine()
        {
            yield return new WaitForSeconds(PlayerController.instance.timeToJumpApex);
            if (arrowLeft.State == TutorialArrow.ButtonState.Pressed)
            {
                arrowLeft.SetState(TutorialArrow.ButtonState.Jump);
            }
        }

        private void RightInput(CTriggerRightInput msg)
        {
            if (!_isShowing) { return; }

            _rightClickCounter++;

            if (msg.isKeyDown)
            {
                arrowRight.OnPointerDown();
                // A right press sets the left arrow back to Turn.
                arrowLeft.State = TutorialArrow.ButtonState.Turn;
            }
            else
            {
                arrowRight.OnPointerUp();
            }

            if (arrowRight.State == TutorialArrow.ButtonState.Pressed)
            {
                // Restarting the coroutine makes the jump timer count from the latest press.
                StopCoroutine("RightJumpCoroutine");
                StartCoroutine("RightJumpCoroutine");
            }
        }

        private void LeftInput(CTriggerLeftInput msg)
        {
            if (!_isShowing) { return; }

            _leftClickCounter++;

            if (msg.isKeyDown)
            {
                arrowLeft.OnPointerDown();
                arrowRight.State = TutorialArrow.ButtonState.Turn;
            }
            else
            {
                arrowLeft.OnPointerUp();
            }

            if (arrowLeft.State == TutorialArrow.ButtonState.Pressed)
            {
                StopCoroutine("LeftJumpCoroutine");
                StartCoroutine("LeftJumpCoroutine");
            }
        }
    }
}
