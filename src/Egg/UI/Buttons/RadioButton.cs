/*
 * Selectable button that animates in with scale tweens and keeps one selection per group.
 * Initialise puts the button in a static map of lists keyed by groupID, so all buttons with the
 * same ID share one list. A click selects the button and bounces the label and background. One
 * frame later it plays the audio event and calls OnClickDirect, and when the bounce ends it eases
 * back and calls OnClickDelayed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Egg.UI.Panels.Custom;

using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Egg.UI.Buttons
{
	[RequireComponent(typeof(Button))]
	public class RadioButton : MonoBehaviour, ICustomBaseAnim
	{
		public Image background;
		public Image indicator;
		public Text label;

		public string audioEvent;
		public string groupID;

		/// <summary>
		/// Both callbacks default to a no-op, so they can be invoked without a null check.
		/// </summary>
		public Action<RadioButton> OnClickDelayed = _nullAction;
		public Action<RadioButton> OnClickDirect = _nullAction;

		private Button _btn;
		private bool _isInitialised;
		private bool _isSelected;
		private bool _isTimescaleIndependent = true;

		private Vector3 _labelOrgScale;

		private static Dictionary<string, List<RadioButton>> _groups = new Dictionary<string, List<RadioButton>>(); //Buttons sharing a group ID
		/// <summary>
		/// Starts as a private empty list, so a button with no groupID deselects nobody; a grouped
		/// button replaces it with the shared list from _groups.
		/// </summary>
		private List<RadioButton> _groupButtons = new List<RadioButton>();

		protected static Action<RadioButton> _nullAction = (btn) => {}; //Dummy method, just a hack to stop nulls 

		public bool isSelected { get { return _isSelected; } }

		private void Awake() 
		{ 
			Initialise(); 
		}

		public void Initialise()
		{
			// The guard lets Show call this safely before Awake, and keeps the button from being
			// added to its group list twice.
			if( _isInitialised ) { return; }
			_isInitialised = true;

			background.transform.localScale = Vector3.zero;
			indicator.transform.localScale = Vector3.zero;

			//Save original scale for labels (used in tweens)
			_labelOrgScale = label.transform.localScale;
			label.transform.localScale = Vector3.zero;

			_btn = GetComponent<Button>();
			UIHelper.AddListener(_btn, EventTriggerType.PointerClick, OnClickHandler);

			if( groupID != null && groupID != string.Empty )
			{
				if( _groups.ContainsKey(groupID) ) { _groupButtons = _groups[groupID]; }
				else
				{
					_groupButtons = new List<RadioButton>();
					_groups.Add(groupID, _groupButtons);
				}

				_groupButtons.Add(this);
			}
		}

		public virtual void Show(float delay=0)
		{
			Initialise();

			//Setup Target Object 
			background.transform.DOKill();
			// Two-stage pop: tween to 0.6 over 0.1s, then elastic out to full size over 0.5s;
			// SetUpdate(true) runs it on unscaled time, so it still plays while timescale is zero.
			background.transform.DOScale(0.6f, 0.1f).SetDelay(delay).SetEase(Ease.InQuad).SetUpdate(_isTimescaleIndependent).OnComplete(() => 
				{ background.transform.DOScale(1.0f, 0.5f).SetEase(Ease.OutElastic).SetUpdate(_isTimescaleIndependent); }
			);

			//Setup Checkbox indicator 
			if( _isSelected )
			{
				// Staggers the elements by 0.05s: with delay 0 the background starts at 0, the
				// indicator at 0.05 and the label at 0.10, or at 0.05 when not selected.
				delay += 0.05f;

				indicator.transform.DOKill();
				indicator.transform.DOScale(0.6f, 0.1f).SetDelay(delay).SetEase(Ease.InQuad).SetUpdate(_isTimescaleIndependent).OnComplete(() => 
					{ indicator.transform.DOScale(1.0f, 0.5f).SetEase(Ease.OutElastic).SetUpdate(_isTimescaleIndependent); }
				);
			}

			//Setup Label 
			delay += 0.05f;

			label.transform.DOKill();
			label.transform.DOScale(_labelOrgScale * 0.6f, 0.1f).SetDelay(delay).SetEase(Ease.InQuad).SetUpdate(_isTimescaleIndependent).OnComplete(() => 
				{ label.transform.DOScale(_labelOrgScale * 1.0f, 0.5f).SetEase(Ease.OutElastic).SetUpdate(_isTimescaleIndependent); }
			);
		}

		public virtual void Hide(float delay=0)
		{
		}

		public void SetSelected(bool isSelected, bool isAnimating=true)
		{
			if( _isSelected == isSelected ) { return; } //Early out
			_isSelected = isSelected;

			if( isAnimating )
			{
				indicator.transform.DOKill();
				if( _isSelected )
				{
					indicator.transform.DOScale(0.6f, 0.1f).SetEase(Ease.InQuad).SetUpdate(_isTimescaleIndependent).OnComplete(() => 
						{ indicator.transform.DOScale(1.0f, 0.5f).SetEase(Ease.OutElastic).SetUpdate(_isTimescaleIndependent); }
					);
				}
				else
				{
					indicator.transform.DOScale(0.0f, 0.4f).SetEase(Ease.InOutExpo).SetUpdate(_isTimescaleIndependent);
				}
			}
			else
			{
				indicator.transform.localScale = isSelected ? Vector3.one : Vector3.zero;
			}

			//Deselect any sibling buttons, assumes all selected buttons turn off sibling buttons
			if( _isSelected )
			{
				// Only a newly selected button walks the list, and siblings are passed false, so
				// the calls never come back round.
				for( int i=0, count=_groupButtons.Count; i<count; ++i )
				{
					RadioButton btn = _groupButtons[i];
					if( btn != this ) { btn.SetSelected(false, isAnimating); }
				}
			}
		}

		/// <summary>
		/// Postpones the sound and OnClickDirect until the next frame after the click.
		/// </summary>
		private IEnumerator WaitOneFrame()
		{
			//Hack to workaround states which rely on callbacks changing state. Ie. Buttons will auto unanimate and unselect (shouldn't be happening)
			yield return 0;

			if( audioEvent != null && audioEvent != string.Empty ) { AudioManager.PlaySound(audioEvent); }
			OnClickDirect(this);
		}

		private void OnClickAnimationComplete()
		{
			label.transform.DOKill();
			// SetTarget(transform) retargets these tweens to the button's own transform, which the
			// transform.DOKill in OnDestroy kills.
			label.transform.DOScale(_labelOrgScale * 1.0f, 0.2f).SetDelay(0.2f).SetTarget(transform).SetEase(Ease.OutQuad).SetUpdate(_isTimescaleIndependent);

			background.transform.DOKill();
			background.transform.DOScale(1.0f, 0.2f).SetDelay(0.2f).SetTarget(transform).SetEase(Ease.OutQuad).SetUpdate(_isTimescaleIndependent);

			OnClickDelayed(this);
		}

		private void OnDestroy()
		{
			//Kill regardless of what we check
			transform.DOKill();
			// Keeps group siblings from calling SetSelected on a destroyed button.
			_groupButtons.Remove(this);
		}

		//Event Handlers

		private void OnClickHandler()
		{
			// Clicking an already selected button leaves it selected but still replays the bounce
			// and fires both callbacks.
			SetSelected(true);
			StartCoroutine(WaitOneFrame());

			//Let the label elastic back to a normal state
			label.transform.DOKill();
			label.transform.DOScale(_labelOrgScale * 1.05f, 0.3f).SetTarget(transform).SetEase(Ease.OutElastic).SetUpdate(_isTimescaleIndependent);

			//Now do a quick little flash overlap kind of thing with some nice callback action
			background.transform.DOKill();
			background.transform.DOScale(1.05f, 0.3f).SetTarget(transform).SetEase(Ease.OutElastic).SetUpdate(_isTimescaleIndependent).OnComplete(OnClickAnimationComplete);
		}
	}
}
