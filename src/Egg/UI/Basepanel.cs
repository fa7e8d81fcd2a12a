/*
 * Shows and hides a UI panel by driving its BasePanelAnimData elements with staggered delays. Show
 * and Hide flip _isShowing, toggle child buttons' interactability and start a tween on the panel
 * transform that moves to its own current X, so it only times when to activate or deactivate the
 * object, fire OnShowingPanel or OnHidingPanel, and run the stored completion callback. Init must
 * run first because it collects the buttons that every toggle walks. Calls into the state the
 * panel is already in skip the animation and run their callback immediately.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using Egg.Managers;
using System;

namespace Egg.UI
{
	public class BasePanel : ExposedBehaviour{
		public const float SHOW_DELAY_BETWEEN_ELEMS = 0.05f;

		public bool isClosingOtherPanels = true;
		public bool isShowingAtStart;
		public bool isIgnoringBackButton;

		public List<BasePanelAnimData> elements;
		
		private List<Button> _btns;
		private List<TextDataFromJSON> _textDataElements;

		protected List<float> _elementsOrgAlpha = new List<float>();
		protected bool _isShowing;
		/// <summary>
		/// Passed to the elements and to SetUpdate, so with true the tweens keep running while
		/// Time.timeScale is zero.
		/// </summary>
		protected bool _isTimescaleIndependent = true;
		/// <summary>
		/// Holds the callback of the most recent Show or Hide; only one is pending at a time.
		/// </summary>
		protected Action _callback;

		/// <summary>
		/// Start as no-op delegates so they can be invoked without a null check.
		/// </summary>
		public Action<BasePanel> OnShowingPanel = _nullPanelAction;
		public Action<BasePanel> OnHidingPanel = _nullPanelAction;
 
		protected static Action _nullAction = () => {};
		protected static Action<BasePanel> _nullPanelAction = (BasePanel panel)  => {};

		/// <summary>
		/// Sets up elements, collects buttons and text elements, then applies the starting
		/// visibility without animating.
		/// </summary>
		public virtual void Init(){
			int elementsCount = elements.Count;
			for (int i = 0; i < elementsCount; i++) {
					elements[i].Initialise(_isTimescaleIndependent);
			}

			// The true argument includes inactive children, so buttons under hidden objects are
			// found too.
			_btns = new List<Button>( transform.GetComponentsInChildren<Button>(true) );
			_textDataElements = new List<TextDataFromJSON>(transform.GetComponentsInChildren<TextDataFromJSON>(true));

			_isShowing = isShowingAtStart;
			gameObject.SetActive(_isShowing);
			// A panel hidden at start also gets its buttons made non-interactable.
			this.ToggleButtons(_isShowing);

			// Runs after _textDataElements is filled, since InitListeners walks that list.
			InitListeners();
		}

		public virtual void InitListeners(){
			var count = _textDataElements.Count;
			for (int i = 0; i < count; i++) {
				_textDataElements[i].InitListeners();
			}
		}

		/// <summary>
		/// If already showing, the callback runs at once and no tween, analytics hit or event
		/// happens.
		/// </summary>
		public virtual void Show(float delay = 0f, Action callbackShowComplete = null){
			if(_isShowing){
				if(callbackShowComplete != null)
					callbackShowComplete();

				return;
			}

			// Uses the runtime type name, so each subclass reports under its own name.
			GoogleAnalytics.Client.SendScreenHit(this.GetType().ToString());
			
			// Clear callback to remove old refrences
			_callback = (callbackShowComplete == null) ? 
						_nullAction : 
						callbackShowComplete;

			// Set before the tween, so a second Show during the animation returns early and runs
			// its own callback at once while the first still waits for ShowComplete.
			_isShowing = true;

			this.ToggleButtons(true);
			this.ShowTween(delay);
		}

		/// <summary>
		/// Shows instantly with no tween; killing the transform tween drops any pending Show or
		/// Hide callback, which never runs.
		/// </summary>
		public virtual void ForceShow(){
			_isShowing = true;
			gameObject.SetActive(_isShowing);
			this.ToggleButtons(_isShowing);

			DOTween.Kill(transform);

			var count = elements.Count;
			for (var i = 0; i < count; i++) {
				elements[i].ForceShow();
			}

			// Fired synchronously here, unlike Show where it waits for the tween delay.
			OnShowingPanel(this);
		}

		/// <summary>
		/// Mirrors Show; hiding an already hidden panel just runs the callback.
		/// </summary>
		public virtual void Hide(float delay = 0f, Action callbackHideComplete = null){
			if(!_isShowing){
				if(callbackHideComplete != null)
					callbackHideComplete();

				return;
			}

			// Clear callback to remove old refrences
			_callback = (callbackHideComplete == null) ? 
						_nullAction : 
						callbackHideComplete;

			// A Hide during an unfinished Show replaces _callback, and HideTween kills the show
			// tween, so the show callback is never called.
			_isShowing = false;

			this.ToggleButtons(false);

			this.HideTween(delay);
		}

		/// <summary>
		/// Defaults to Hide; virtual so a panel can react to back differently.
		/// </summary>
		public virtual void Back(float delay = 0f, Action callbackHideComplete = null){
			this.Hide(delay, callbackHideComplete);
		}
		
		/// <summary>
		/// Each element is shown with the running delay, then that element's own delay is added for
		/// the next. Example: delay 0 and three elements with delay 0.1 show at 0, 0.1 and 0.2; the
		/// running delay ends at 0.3.
		/// </summary>
		protected virtual void ShowTween(float delay){
			var showDuration = 0.6f;
			var tweenDelay = delay;

			DOTween.Kill (transform);
	
			var count = elements.Count;
			var delayDelta = 0f;
			for (var i = 0; i < count; i++) {
				elements[i].Show(delay);

				delayDelta = elements[i].delay;
				// Negative element delays count as zero so they cannot pull later elements
				// earlier.
				delayDelta = delayDelta < 0f ? 0f : delayDelta;

				delay += delayDelta;
			}
					
						// Zero-distance move used as a timer: it starts after the caller's delay
						// and lasts 0.6 plus the summed stagger. In the example above it starts at
						// 0 and completes at 0.9.
						transform
						.DOLocalMoveX(transform.localPosition.x, showDuration + delay - tweenDelay)
						.SetDelay(tweenDelay)
						.SetUpdate(_isTimescaleIndependent)
						.OnStart( ShowStart ) 
						.OnComplete( ShowComplete );
		}

		protected virtual void ShowStart(){
			// The object only becomes active once the timer's start delay has passed.
			gameObject.SetActive(true);
			OnShowingPanel(this);
		}

		protected virtual void ShowComplete(){
			_callback();
		}

		/// <summary>
		/// All elements hide with the same delay, with no stagger.
		/// </summary>
		protected virtual void HideTween(float delay){
			var hideDuration = 0.6f;

			DOTween.Kill (transform);

			var count = elements.Count;
			for (var i = 0; i < count; i++) {
				elements[i].Hide(delay);
			}

					// Zero-length move delayed by 0.6 plus delay, so HideStart and HideComplete
					// fire together at the end. Example: delay 0.2 deactivates the panel at 0.8.
					transform
					.DOLocalMoveX(transform.localPosition.x, 0f)	
					.SetDelay(hideDuration + delay)
					.SetUpdate(_isTimescaleIndependent)
					.OnStart( HideStart )
					.OnComplete( HideComplete );					
		}

		protected virtual void HideStart(){
					// Fires only when the timer starts, so listeners hear of the hide at the end
					// of the animation, not at the Hide call.
					OnHidingPanel(this);
		}

		protected virtual void HideComplete(){
			// Deactivates before the callback, so the callback sees the panel already inactive.
			gameObject.SetActive(false);
			_callback();
		}

		/// <summary>
		/// Needs Init to have run; _btns is only filled there.
		/// </summary>
		private void ToggleButtons(bool isEnabled){
			{
				var count = _btns.Count;
				Button btn;
				for (var i = 0; i < count; i++) {
					btn = _btns[i];
					btn.interactable = isEnabled;
				}
			}
		}

		/// <summary>
		/// Destroys each element and kills the timer tween so no callback reaches this destroyed
		/// panel.
		/// </summary>
		protected virtual void OnDestroy(){
			var count = elements.Count;
			for (var i = 0; i < count; i++) {
				elements[i].Destroy();
			}

			DOTween.Kill(transform);	
		}
	}
}
