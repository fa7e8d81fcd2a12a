/*
 * Animated button that scales its target with DOTween and splits each click into two callbacks.
 * Initialise records the target's original scale and then collapses it to zero, so the button
 * stays invisible until Show runs. Every later animation scales relative to that recorded scale. A
 * click disables the button and plays a bounce. One frame later it plays the configured sound and
 * fires OnClickDirect. OnClickDelayed fires and the button is re-enabled only when the bounce
 * finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace Egg.UI.Buttons
{
	[RequireComponent(typeof(Button))]
	public class BasicButton : MonoBehaviour, Egg.UI.Panels.Custom.ICustomBaseAnim
	{
		public Transform		animTarget;
		public string 			audioEvent;
		public float			disabledAlpha		= 0.5f;

		public List<Graphic> 	disabledElements;

		/// <summary>
		/// Both callbacks default to one shared no-op, so they can be invoked without null checks,
		/// and Reset restores that default.
		/// </summary>
		public Action<BasicButton> 	OnClickDelayed 		= _nullAction;
		public Action<BasicButton> 	OnClickDirect		= _nullAction;

		protected Button 		_btn;
		protected bool			_isInitialised;

		protected bool			_isDisabled;
		protected bool			_isEnabled			= true;
		protected bool			_isTimescaleIndependent = true;

		protected Vector3 		_orgTargetScale;

		protected static Action<BasicButton> _nullAction = (BasicButton btn) => { };

		protected Transform target {
			get {
				if(animTarget == null)
				{
					animTarget = this.transform;
				}
				return animTarget;
			}
		}

		protected virtual void Awake()
		{
			Initialise ();
		}

		public virtual void Initialise()
		{
			// The guard makes Initialise idempotent. Show and ResetForShowHide call it again, and
			// a second run would overwrite _orgTargetScale with the current, possibly zero, scale.
			if (_isInitialised) { return; }

			// 무조건 잡아야 하는거로 바뀜
			animTarget		= (animTarget == null ? this.transform : animTarget);
			_orgTargetScale = animTarget.localScale;

			target.localScale			= Vector3.zero;

			_btn = GetComponent<Button>();
			UIHelper.AddListener(_btn, EventTriggerType.PointerClick, OnClickHandler);

			_isInitialised = true;		
		}

		public virtual void ResetForShowHide()
		{
			Initialise();
			target.localScale = Vector3.zero;
		}

		public virtual void Show(float delay = 0)
		{
			Initialise();

			target.DOKill();
			// Two-stage pop: the target grows to 60% of the original scale in 0.1s, then settles
			// elastically to full scale over 0.5s. SetUpdate(true) keeps the tween running while
			// the time scale is zero.
			target.DOScale(_orgTargetScale * 0.6f, 0.1f).SetDelay(delay).SetEase(Ease.InQuad).SetUpdate(_isTimescaleIndependent).
			OnComplete(() => {
				target.DOScale(_orgTargetScale, 0.5f).SetEase(Ease.OutElastic).SetUpdate(_isTimescaleIndependent);
			});
		}

		public virtual void Hide(float delay = 0)
		{
			target.DOKill();
			target.DOScale (Vector3.zero, 0.4f).SetDelay (delay).SetEase (Ease.InOutExpo).SetUpdate(_isTimescaleIndependent);
		}

		public virtual void SetEnabled(bool isEnabled)
		{
			// While SetDisabled(true) is in effect, every enable request is ignored, including the
			// re-enable that follows a click.
			if (_btn == null || _isDisabled) { return; }
			_isEnabled = isEnabled;
			_btn.interactable = isEnabled;
		}

		public virtual void Reset()
		{
			SetEnabled(true);

			target.DOKill();
			OnClickDelayed 	= _nullAction;
			OnClickDirect 	= _nullAction;
		}

		public virtual void SetDisabled(bool isDisabled)
		{
			this._isDisabled = isDisabled;
			int len = disabledElements.Count;
			Graphic graphic;
			Color color;
			for (int i = 0; i < len; i++)
			{
				graphic = disabledElements[i];
				color = graphic.color;
				color.a = (isDisabled ? disabledAlpha : 1.0f);
				graphic.color = color;
			}
		}

		protected virtual void OnClickAnimationComplete() 
		{
			target.DOKill();
			target.DOScale(_orgTargetScale, 0.2f).SetEase(Ease.OutExpo).SetUpdate(_isTimescaleIndependent);
			OnClickDelayed(this);
			SetEnabled(true);
		}

		protected virtual IEnumerator WaitOneFrame()
		{
			yield return 0;

			if (audioEvent != null && audioEvent != String.Empty) { AudioManager.PlaySound(audioEvent); }
			OnClickDirect(this);
		}

		protected virtual void OnClickHandler()
		{
			// Clearing interactable here makes repeated clicks during the bounce return early
			// until OnClickAnimationComplete re-enables the button.
			if (!_btn.interactable) { return; }
			_btn.interactable = false;

			target.DOKill();
			target.DOScale(_orgTargetScale * 1.1f, 0.4f).SetEase(Ease.OutElastic).SetUpdate(_isTimescaleIndependent).
			OnComplete(OnClickAnimationComplete);

			StartCoroutine(WaitOneFrame());
		}

		protected virtual void OnDestroy()
		{
			target.DOKill();
		}
	}
}
