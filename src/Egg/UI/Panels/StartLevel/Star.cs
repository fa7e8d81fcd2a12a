/*
 * Star icon with two looks. An enabled star grows in from zero scale, settles elastically and gets
 * a looping glow, while a disabled star stays at full scale and fades its alpha in and out.
 * SetEnabled picks the look and resets the star to the hidden state that Show and Hide animate
 * from.
 */
using DG.Tweening;
using Egg.Messages;
using UnityEngine;
using UnityEngine.UI;

namespace Egg.UI.Panels.StartLevel
{
	public class Star : MonoBehaviour, Custom.ICustomBaseAnim
	{
		public Image glow;
		
		public Gradient glowGradient;

		public Image star;
		
		public Sprite starDisabledSprite;
		public Sprite starEnabledSprite;

		public Transform face;
		
		private bool _isInitialised;
		private bool _isEnabled;

		private Tween _glowTween;

		public void Initialise()
		{
			if (_isInitialised)
			{
				return;
			}
			
			_isInitialised = true;
			
			glow.gameObject.SetActive(false);
			glow.color = Color.black;
			
			// Gives a random look until a caller sets the real state through SetEnabled; the guard
			// above makes this happen only once.
			SetEnabled(Random.Range(0, 100) < 50);
		}
		
		public void SetEnabled(bool isEnabled)
		{
			_isEnabled = isEnabled;
			
			glow.gameObject.SetActive(isEnabled);
			face.gameObject.SetActive(isEnabled);
			// Enabled stars start at zero scale so Show can grow them, while disabled ones start
			// invisible through zero alpha instead.
			transform.localScale = isEnabled ? Vector3.zero : Vector3.one;

			star.sprite = isEnabled ? starEnabledSprite : starDisabledSprite;
			var tmpColor = star.color;
			tmpColor.a = isEnabled ? 1 : 0;
			star.color = tmpColor;
		}

		public void Show(float delay = 0)
		{
			if (_isEnabled)
			{
				transform.DOKill();
				
				// Scales to 0.8 in 0.2 s, then ShowStarComplete eases to 1 with an elastic
				// overshoot.
				transform.transform.DOScale(0.8f, 0.2f).SetDelay(delay).SetEase(Ease.OutQuad)
					.OnComplete(ShowStarComplete);
				
				PlayBgGlow(delay + 0.6f);
			}
			else
			{
				star.DOKill();
				
				star.DOFade(1, 0.8f).SetDelay(delay).SetEase(Ease.OutQuad);
			}
		}

		public void Hide(float delay = 0)
		{
			if (_isEnabled)
			{
				// The glow loops forever, so it must be killed here when the star hides.
				if (_glowTween != null)
				{
					_glowTween.Kill();
					_glowTween = null;
				}
				
				transform.DOKill();
				transform.transform.DOScale(0, 0.6f).SetDelay(delay).SetEase(Ease.OutQuad);
			}
			else
			{
				star.DOKill();
				
				star.DOFade(0, 0.8f).SetDelay(delay).SetEase(Ease.OutQuad);
			}
		}
		
		private void ShowStarComplete()
		{
			transform.transform.DOScale(1, 0.8f).SetEase(Ease.OutElastic);
		}
		
		private void PlayBgGlow(float delay = 0)
		{
			// Tweens a value from 0 to 1 over 2.6 s and back without end, and each update samples
			// the gradient into the glow colour.
			_glowTween = DOTween.To(()=> 0f, x=> PlayBgGlowUpdate(x, glowGradient), 1f, 2.6f)
				.SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
		}
		
		private void PlayBgGlowUpdate(float perc, Gradient gradient)
		{
			glow.color = gradient.Evaluate(perc);
		}
	}
}
