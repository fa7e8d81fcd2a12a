/*
 * Holds one serializable UI animation setting and drives it with DOTween: the type field picks
 * scale, fade, slide or a custom component, and each public method branches on that type.
 * Initialise must run first; it records the element's resting scale, alpha or anchored position
 * and moves the element to its hidden state. Show tweens back to those recorded values and Hide
 * tweens to the hidden state, each first killing earlier tweens on the target, while ForceShow
 * snaps to the resting state without tweening. Unity calls OnAfterDeserialize to replace zeroed
 * timing fields with defaults, and Destroy kills any tweens left on the assigned targets.
 */
using System;
using DG.Tweening;
using Utils;
using Egg.UI.Panels.Custom;
using UnityEngine;
using UnityEngine.UI;

namespace Egg.UI
{
    [System.Serializable]
    public class BasePanelAnimData : ISerializationCallbackReceiver
    {
        public enum PanelAnimType { None, Scale, Fade, Slide, Custom };

        /// <summary>
        /// Selects the branch taken by Initialise, Show, Hide and ForceShow; with None, all four do
        /// nothing.
        /// </summary>
        public PanelAnimType type;

        /// <summary>
        /// Each ShowIf string names one of the bool properties defined further down.
        /// </summary>
        [ShowIf("isNeedingTargetRect")]
        public RectTransform rectTransform;

        //slide in
        [Tooltip("This is the position the panel will slide from, and it will tween to where it's located at the start.")]
        [ShowIf("isSlideable")]
        public Vector2 slideFromPosition;

        //fading
        [ShowIf("isNeedingTargetGraphic")]
        public bool isGraphic;
        [ShowIf("isNeedingGraphic")]
        public Graphic graphic;
        [ShowIf("isNeedingTargetGraphic")]
        public bool isTextMeshPro;
        [ShowIf("isNeedingTextMeshPro")]
        public TMPro.TextMeshProUGUI textfield;

        /// <summary>
        /// Resting values recorded by Initialise; Show tweens back to them and ForceShow restores
        /// them directly.
        /// </summary>
        private Vector2 _orgScale;
        private float _orgAlpha;
        private Vector2 _orgPos;

        //custom
        public bool isOverridingTweenValues;
        [ShowIf("isCustom")]
        public RectTransform customTarget;
        private ICustomBaseAnim _customTarget;

        /// <summary>
        /// Seeded from BasePanel's per-element spacing; Show and Hide use their own delay argument
        /// rather than reading this field.
        /// </summary>
        public float delay = BasePanel.SHOW_DELAY_BETWEEN_ELEMS;
        [ShowIf("isOverridingTweenValues")]
        public float tweenShowDuration = 0.6f;
        [ShowIf("isOverridingTweenValues")]
        public Ease tweenShowEase = Ease.OutExpo;
        [ShowIf("isOverridingTweenValues")]
        public float tweenHideDuration = 0.6f;
        [ShowIf("isOverridingTweenValues")]
        public Ease tweenHideEase = Ease.OutExpo;

        [ShowIf("isCustom")]
        public float tweenDuration = 0.6f;

        /// <summary>
        /// Passed to DOTween's SetUpdate, where true makes the tweens run on unscaled time so they
        /// still play while Time.timeScale is 0; Initialise overwrites it.
        /// </summary>
        private bool _isTimescaleIndependent = true;

        public bool isScaleable
        {
            get { return type == PanelAnimType.Scale; }
        }

        public bool isFadeable
        {
            get { return type == PanelAnimType.Fade; }
        }

        public bool isSlideable
        {
            get { return type == PanelAnimType.Slide; }
        }

        public bool isCustom
        {
            get { return type == PanelAnimType.Custom; }
        }

        /// <summary>
        /// Private conditions read by the ShowIf attributes; fade needs either a Graphic or a
        /// TextMeshPro target, depending on the two flags.
        /// </summary>
        private bool isNeedingTargetRect
        {
            get { return type == PanelAnimType.Slide || type == PanelAnimType.Scale; }
        }

        private bool isNeedingTargetGraphic
        {
            get { return type == PanelAnimType.Fade; }
        }

        private bool isNeedingGraphic
        {
            get { return type == PanelAnimType.Fade && isGraphic; }
        }

        private bool isNeedingTextMeshPro
        {
            get { return type == PanelAnimType.Fade && isTextMeshPro; }
        }

        public void OnBeforeSerialize()
        {

        }

        /// <summary>
        /// A zero delay or duration and an Unset ease are treated as missing and replaced with
        /// defaults, so a serialized zero cannot survive a load; for example, a delay of 0 becomes
        /// BasePanel.SHOW_DELAY_BETWEEN_ELEMS.
        /// </summary>
        public void OnAfterDeserialize()
        {
            if (delay == 0)
            {
                delay = BasePanel.SHOW_DELAY_BETWEEN_ELEMS;
            }

            if (tweenShowDuration == 0)
            {
                tweenShowDuration = 0.6f;
            }

            if (tweenHideDuration == 0)
            {
                tweenHideDuration = 0.6f;
            }

            // The ease is checked by its name against DOTween's Unset value.
            if (tweenShowEase.ToString() == "Unset")
            {
                tweenShowEase = Ease.OutExpo;
            }


            if (tweenHideEase.ToString() == "Unset")
            {
                tweenHideEase = Ease.OutExpo;
            }

            if (tweenDuration == 0)
            {
                tweenDuration = 0.6f;
            }
        }

        /// <summary>
        /// Must run before Show or Hide, since they tween toward the values recorded here; calling
        /// it again while the element is hidden would record the hidden state as the resting one.
        /// </summary>
        public void Initialise(bool isTimescaleDependent = true)
        {
            _isTimescaleIndependent = isTimescaleDependent;

            if (isScaleable)
            {
                _orgScale = rectTransform.localScale;
                rectTransform.localScale = Vector3.zero;
            }
            else if (isFadeable)
            {
                // Graphic wins when both flags are set; with neither set, nothing is hidden and
                // the recorded alpha keeps its previous value, 0 by default.
                if (isGraphic)
                {
                    Color tmp = graphic.color;
                    _orgAlpha = tmp.a;
                    tmp.a = 0;
                    graphic.color = tmp;
                }
                else if (isTextMeshPro)
                {
                    Color tmp = textfield.color;
                    _orgAlpha = tmp.a;
                    tmp.a = 0;
                    textfield.color = tmp;
                }
            }
            else if (isSlideable)
            {
                // Example: with the panel resting at (0, 0) and slideFromPosition at (0, -500),
                // the element jumps to (0, -500) here and Show later tweens it back up to (0, 0).
                _orgPos = rectTransform.anchoredPosition;
                rectTransform.anchoredPosition = slideFromPosition;
            }
            else if (isCustom)
            {
                // customTarget must carry a component implementing ICustomBaseAnim; that component
                // then handles its own Initialise, Show and Hide.
                _customTarget = customTarget.GetComponent<ICustomBaseAnim>();

                _customTarget.Initialise();
            }
        }

        /// <summary>
        /// Snaps the element to its resting state with no tween, killing any running tween so it
        /// cannot overwrite the result on a later frame.
        /// </summary>
        public void ForceShow()
        {
            if (isScaleable)
            {
                rectTransform.DOKill();
                rectTransform.localScale = _orgScale;
            }
            else if (isFadeable)
            {
                if (isGraphic)
                {
                    graphic.DOKill();
                    Color col = graphic.color;
                    col.a = _orgAlpha;
                    graphic.color = col;
                }
                else if (isTextMeshPro)
                {
                    textfield.DOKill();
                    Color col = textfield.color;
                    col.a = _orgAlpha;
                    textfield.color = col;
                }
            }
            else if (isSlideable)
            {
                rectTransform.DOKill();
                rectTransform.anchoredPosition = _orgPos;
            }
            else if (isCustom)
            {
                D.Warn("No function for force show on custom elements, need to be implemented if ever used.");
            }
        }

        /// <summary>
        /// Calling DOKill before each tween stops a running hide from fighting the new show; the
        /// duration and ease come from the show fields, and delay is in seconds.
        /// </summary>
        public void Show(float delay = 0)
        {
            if (isScaleable)
            {
                rectTransform.DOKill();
                rectTransform.DOScale(_orgScale, tweenShowDuration).SetEase(tweenShowEase).SetDelay(delay).SetUpdate(_isTimescaleIndependent);
            }
            else if (isFadeable)
            {
                if (isGraphic)
                {
                    graphic.DOKill();
                    graphic.DOFade(_orgAlpha, tweenShowDuration).SetEase(tweenShowEase).SetDelay(delay).SetUpdate(_isTimescaleIndependent);
                }
                else if (isTextMeshPro)
                {
                    textfield.DOKill();
                    textfield.DOFade(_orgAlpha, tweenShowDuration).SetEase(tweenShowEase).SetDelay(delay).SetUpdate(_isTimescaleIndependent);
                }
            }
            else if (isSlideable)
            {
                rectTransform.DOKill();
                rectTransform.DOAnchorPos(_orgPos, tweenShowDuration).SetEase(tweenShowEase).SetDelay(delay).SetUpdate(_isTimescaleIndependent);
            }
            else if (isCustom)
            {
                _customTarget.Show(delay);
            }
        }

        /// <summary>
        /// Mirrors Show toward the hidden state (scale 0, alpha 0, or back to slideFromPosition),
        /// using the hide duration and ease.
        /// </summary>
        public void Hide(float delay = 0)
        {
            if (isScaleable)
            {
                rectTransform.DOKill();
                rectTransform.DOScale(0, tweenHideDuration).SetEase(tweenHideEase).SetDelay(delay).SetUpdate(_isTimescaleIndependent);
            }
            else if (isFadeable)
            {
                if (isGraphic)
                {
                    graphic.DOKill();
                    graphic.DOFade(0f, tweenHideDuration).SetEase(tweenHideEase).SetDelay(delay).SetUpdate(_isTimescaleIndependent);
                }
                else if (isTextMeshPro)
                {
                    textfield.DOKill();
                    textfield.DOFade(0f, tweenHideDuration).SetEase(tweenHideEase).SetDelay(delay).SetUpdate(_isTimescaleIndependent);
                }
            }
            else if (isSlideable)
            {
                rectTransform.DOKill();
                rectTransform.DOAnchorPos(slideFromPosition, tweenHideDuration).SetEase(tweenHideEase).SetDelay(delay).SetUpdate(_isTimescaleIndependent);
            }
            else if (isCustom)
            {
                _customTarget.Hide(delay);
            }
        }

        /// <summary>
        /// Kills tweens on every assigned target whatever the type, skipping null ones; a custom
        /// target's own tweens are not touched here.
        /// </summary>
        public void Destroy()
        {
            if (rectTransform != null)
            {
                rectTransform.DOKill();
            }
            if (graphic != null)
            {
                graphic.DOKill();
            }
            if (textfield != null)
            {
                textfield.DOKill();
            }
        }
    }
}
