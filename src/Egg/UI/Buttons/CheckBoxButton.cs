/*
 * Checkbox with three separately animated parts: background, selection indicator and label.
 * Initialise collapses all three to zero, and Show pops them in with staggered delays. Each click
 * toggles the selection. One frame later it plays the sound and fires OnClickDirect, and
 * OnClickDelayed fires once the press bounce finishes. The background and indicator scale to
 * absolute values from 0 to 1, while the label scales relative to its recorded original scale. The
 * click handler has no guard, so clicks are never blocked while an animation runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using DG.Tweening;

namespace Egg.UI.Buttons
{
	[RequireComponent(typeof(Button))]
	public class CheckBoxButton : MonoBehaviour, Egg.UI.Panels.Custom.ICustomBaseAnim
	{
		public Image			background;
		public Image			indicator;

		public Text				label;
		public string			audioEvent;

		public Action<CheckBoxButton> 	OnClickDelayed 		= _nullAction;
		public Action<CheckBoxButton> 	OnClickDirect		= _nullAction;

		private Button 			_btn;
		private bool			_isInitialised;

		private bool			_isSelected;
		private Vector3			_labelOrgScale;

		private bool			_isTimescaleIndependent = true;

		public bool isSelected { get { return _isSelected; } }

		protected static Action<CheckBoxButton> _nullAction = (CheckBoxButton btn) => { };
		
		private void Awake()
		{
			Initialise ();
		}
		
		public void Initialise()
		{
			if (_isInitialised) { return; }
			_isInitialised		= true;

			this.background.transform.localScale	= Vector3.zero;
			this.indicator.transform.localScale		= Vector3.zero;
			// The label's scale is read before it is zeroed. Show and the click tweens multiply
			// against this value, so it must be captured exactly once.
			this._labelOrgScale	= this.label.transform.localScale;
			this.label.transform.localScale			= Vector3.zero;

			_btn = GetComponent<Button>();
			UIHelper.AddListener(_btn, EventTriggerType.PointerClick, OnClickHandler);
		}
		
		public virtual void Show(float delay = 0)
		{
			Initialise();

			this.background.transform.DOKill();
			this.background.transform.DOScale( 0.6f, 0.1f).SetDelay(delay).SetEase(Ease.InQuad).SetUpdate(_isTimescaleIndependent).
			OnComplete(() => {
				this.background.transform.DOScale( 1f, 0.5f).SetEase(Ease.OutElastic).SetUpdate(_isTimescaleIndependent);
			});

			// The indicator pops in only when selected. With delay 0, the background starts at 0s,
			// the indicator at 0.05s and the label at 0.10s. When unselected, the label starts at
			// 0.05s.
			if (_isSelected)
			{
				delay += 0.05f;

				this.indicator.transform.DOKill();
				this.indicator.transform.DOScale( 0.6f, 0.1f).SetDelay(delay).SetEase(Ease.InQuad).SetUpdate(_isTimescaleIndependent).
				OnComplete(() => {
					this.indicator.transform.DOScale( 1f, 0.5f).SetEase(Ease.OutElastic).SetUpdate(_isTimescaleIndependent);
				});
			}

			delay += 0.05f;

			this.label.transform.DOKill();
			this.label.transform.DOScale( this._labelOrgScale * 0.6f, 0.1f).SetDelay(delay).SetEase(Ease.InQuad).SetUpdate(_isTimescaleIndependent).
			OnComplete(() => {
				this.label.transform.DOScale( this._labelOrgScale * 1f, 0.5f).SetEase(Ease.OutElastic).SetUpdate(_isTimescaleIndependent);
			});
		}
		
		public virtual void Hide(float delay = 0)
		{
			// Hide always waits 0.3s longer than requested, and all parts shrink together rather
			// than staggered.
			delay += 0.3f;

			this.background.transform.DOKill();
			this.background.transform.DOScale ( 0f, 0.6f).SetDelay(delay).SetEase (Ease.OutQuad).SetUpdate(_isTimescaleIndependent);

			if (_isSelected)
			{
				this.indicator.transform.DOKill();
				this.indicator.transform.DOScale ( 0f, 0.6f).SetDelay(delay).SetEase (Ease.OutQuad).SetUpdate(_isTimescaleIndependent);
			}

			this.label.transform.DOKill();
			this.label.transform.DOScale ( 0f, 0.6f).SetDelay(delay).SetEase (Ease.OutQuad).SetUpdate(_isTimescaleIndependent);
		}

		public void SetSelected(bool isSelected, bool isAnimating = true)
		{
			// A call with the current state returns early, so no tween restarts.
			if (this._isSelected == isSelected) { return; }
			this._isSelected = isSelected;
			if (isAnimating)
			{
				this.indicator.transform.DOKill();
				if (this._isSelected)
				{
					this.indicator.transform.DOScale( 0.6f, 0.1f).SetEase(Ease.InQuad).SetUpdate(_isTimescaleIndependent).
					OnComplete(() => {
						this.indicator.transform.DOScale( 1f, 0.5f).SetEase(Ease.OutElastic).SetUpdate(_isTimescaleIndependent);
					});
				}
				else
				{
					this.indicator.transform.DOScale( 0, 0.4f).SetEase(Ease.InOutExpo).SetUpdate(_isTimescaleIndependent);
				}
				return;
			}
			// The non-animated path sets the scale directly and leaves any running indicator tween
			// untouched.
			this.indicator.transform.localScale = (isSelected ? Vector3.one : Vector3.zero);
		}

		private IEnumerator WaitOneFrame()
		{
			yield return 0;
			
			if (audioEvent != null && audioEvent != String.Empty) { AudioManager.PlaySound(audioEvent); }
			OnClickDirect(this);
		}

		private void OnClickAnimationComplete() 
		{
			this.label.transform.DOKill();
			// Both settle tweens are retargeted to this.transform, the object OnDestroy kills.
			// Each waits 0.2s before easing back from the 1.05 press scale.
			this.label.transform.DOScale( this._labelOrgScale * 1f, 0.2f).SetDelay(0.2f).SetTarget(this.transform).SetEase(Ease.OutQuad).SetUpdate(_isTimescaleIndependent);
			
			this.background.transform.DOKill();
			this.background.transform.DOScale( 1f, 0.2f).SetDelay(0.2f).SetTarget(this.transform).SetEase(Ease.OutQuad).SetUpdate(_isTimescaleIndependent);

			OnClickDelayed(this);

		}

		private void OnDestroy()
		{
			this.transform.DOKill();
		}

		private void OnClickHandler()
		{
			// The selection toggles before the callbacks run, so OnClickDirect and OnClickDelayed
			// both see the new isSelected.
			this.SetSelected(!_isSelected);

			StartCoroutine(WaitOneFrame());

			this.label.transform.DOKill();
			this.label.transform.DOScale( this._labelOrgScale * 1.05f, 0.3f).SetEase(Ease.OutElastic).SetTarget(this.transform).SetUpdate(_isTimescaleIndependent);
			
			this.background.transform.DOKill();
			this.background.transform.DOScale( 1.05f, 0.3f).SetEase(Ease.OutElastic).SetTarget(this.transform).SetUpdate(_isTimescaleIndependent).
			OnComplete(OnClickAnimationComplete);
		}
	}
}
