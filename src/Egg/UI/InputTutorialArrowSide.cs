/*
 * Animates one side of an input tutorial prompt with DOTween. Show pops the tap and hold labels in
 * from zero size and tints the background in. Tap, HoldStart and HoldEnd grow or shrink a label
 * and move the background between the normal and pressed colours. Hide fades the whole canvas
 * group out. Every tween is tagged with this component as its target, so each call, and also
 * disabling or destroying the component, kills the running tweens first.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Egg.UI
{
	public class InputTutorialArrowSide : MonoBehaviour
	{
		public Image background;

		public Color backgroundNormal;

		public Color backgroundPressed;

		public TextMeshProUGUI tap;

		public TextMeshProUGUI hold;

		private float defaultFontSize;

		private Color backgroundTransparent = new Color(1f, 1f, 1f, 0f);

		private CanvasGroup canvasGroup;

		private void Awake()
		{
			canvasGroup = GetComponent<CanvasGroup>();
			// Records the label's designed size before any tween changes it. Later tweens grow to
			// this size plus 100 and shrink back to it, so Awake must run before Show, which
			// starts from size 0.
			defaultFontSize = tap.fontSize;
		}

		public void Tap()
		{
			this.DOKill();
			background.DOKill();
			tap.DOFade(0f, 0.4f).SetTarget(this);
			DOTween.To(() => tap.fontSize, delegate(float x)
			{
				tap.fontSize = x;
			}, defaultFontSize + 100f, 0.4f).SetTarget(this);
			// The background goes to the pressed colour in 0.2 s and then fades out in 0.2 s,
			// which matches the label's 0.4 s fade.
			background.DOColor(backgroundPressed, 0.2f).SetTarget(this).OnComplete(delegate
			{
				background.DOKill();
				background.DOFade(0f, 0.2f).SetTarget(this);
			});
		}

		public void Hide()
		{
			this.DOKill();
			DOTween.To(() => canvasGroup.alpha, delegate(float x)
			{
				canvasGroup.alpha = x;
			}, 0f, 0.2f).SetTarget(this);
		}

		public void Show()
		{
			this.DOKill();
			background.DOKill();
			background.color = backgroundTransparent;
			canvasGroup.alpha = 1f;
			tap.alpha = 1f;
			hold.alpha = 1f;
			tap.fontSize = 0f;
			hold.fontSize = 0f;
			// One setter drives both labels from the tap label's size, so both grow together with
			// the Ease.OutBack overshoot.
			DOTween.To(() => tap.fontSize, delegate(float x)
			{
				tap.fontSize = x;
				hold.fontSize = x;
			}, defaultFontSize, 0.4f).SetEase(Ease.OutBack).SetTarget(this);
			background.DOColor(backgroundNormal, 0.4f).SetTarget(this);
		}

		public void HoldStart()
		{
			this.DOKill();
			background.DOKill();
			// Reaching the full pressed look takes 2 s; HoldEnd returns to the normal colour and
			// default size in 0.2 s from wherever this stopped.
			background.DOColor(backgroundPressed, 2f).SetTarget(this);
			DOTween.To(() => hold.fontSize, delegate(float x)
			{
				hold.fontSize = x;
			}, defaultFontSize + 100f, 2f).SetTarget(this);
		}

		public void HoldEnd()
		{
			this.DOKill();
			background.DOKill();
			background.DOColor(backgroundNormal, 0.2f).SetTarget(this);
			DOTween.To(() => hold.fontSize, delegate(float x)
			{
				hold.fontSize = x;
			}, defaultFontSize, 0.2f).SetTarget(this);
		}

		private void OnDisable()
		{
			this.DOKill();
		}

		private void OnDestroy()
		{
			this.DOKill();
		}
	}
}
