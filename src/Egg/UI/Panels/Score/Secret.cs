/*
 * Flies a balloon along a spline on the score screen, but only when a super secret was picked up
 * since the last level load, and InitListeners must run for that flag to be tracked. Show places
 * the balloon at the spline start, moves it across over 3.5 s with an in-out ease, and hides it at
 * the end.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Egg.UI.Panels.Custom;
using Egg.Messages;
using SollaVik;

namespace Egg.UI.Panels.Score
{
	public class Secret : MonoBehaviour, ICustomBaseAnim
	{
		public Animator balloon;
		public TMPro.TextMeshProUGUI lblBalloonLetter;
		public Spline movementSpline;

		private ScorePanel _scorePanel;
		private bool _hasFoundSecret;

		public bool hasFoundSecret
		{
			get
			{
				return _hasFoundSecret;
			}
		}



		public void Initialise()
		{
			balloon.gameObject.SetActive(false);
		}

		public void InitListeners()
		{
			Messenger.AddListener<NLevelLoaded>(OnLevelLoaded);
			Messenger.AddListener<NSuperSecretPickup>(OnSuperSecretPickup);
		}

		public void Show(float delay = 0)
		{
			if (!_hasFoundSecret)
				return;

			balloon.transform.position = movementSpline.GetPositionOnSpline(0);

			// The tween drives a 0 to 1 fraction that ShowUpdate maps to a spline position.
			DOTween.To(() => 0f, x => ShowUpdate(x), 1f, 3.5f).SetDelay(delay).SetEase(Ease.InOutQuad).OnStart(delegate
			{
				balloon.gameObject.SetActive(true);
			}).OnComplete(ShowComplete);
		}

		public void Hide(float delay)
		{
		}

		public void ShowUpdate(float percent)
		{
			balloon.transform.position = movementSpline.GetPositionOnSpline(percent);
		}

		private void ShowComplete()
		{
			balloon.gameObject.SetActive(false);
		}

		private void OnLevelLoaded(NLevelLoaded msg)
		{
			_hasFoundSecret = false;
		}

		private void OnSuperSecretPickup(NSuperSecretPickup msg)
		{
			_hasFoundSecret = true;
		}
	}
}
