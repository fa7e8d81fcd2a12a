/*
 * Runs one star slot of the score screen from its balloon's animator events. Show triggers the
 * balloon's Inflate after a delay. The animator then sends steps 2 to 6 and a completion event,
 * which OnAnimatorEvent turns into revealing the counter, counting eggs or coins, a fly-away when
 * the target is missed, the golden star with its glows, and the OnBalloonAnimationComplete
 * callback. Only Egg and Coin stars use the counter and the added-time label. On a fly-away that
 * label rides a spline and hands its time to OnAddedTimeComplete. Initialise must precede Reset,
 * because Reset restores positions it captures.
 */
using DG.Tweening;
using Egg.AnimatorUtilities;
using Egg.Messages;
using SollaVik;
using UnityEngine;
using UnityEngine.UI;
using Egg.UI.Panels.Custom;

namespace Egg.UI.Panels.Score
{
	public class Star : MonoBehaviour, ICustomBaseAnim
	{
		public enum StarType
		{
			None,
			LevelComplete,
			Egg,
			Coin			
		}

		public StarType type;
		public Image grayStar;

		public TMPro.TextMeshProUGUI lblAddedTime;
		public Spline splineAddedTime;
		private Vector3 _lblAddedTimeOrgPos;
		private int _addedTime;
		/// <summary>
		/// Guards the 85% hand-off in MoveAddedTimeToTotalTimeUpdate so it fires once per flight,
		/// and is cleared when the flight ends.
		/// </summary>
		private bool _hasScaledAddedTime;

		public Image bgGlow;
		public Gradient bgGlowGradient;
		public Gradient bgGlowPulseGradient;
		/// <summary>
		/// Holds whichever glow tween is running, the intro fade or the endless pulse, so a restart
		/// can kill it first.
		/// </summary>
		private Tween _bgTween;

		public Image goldenStar;
		public Image fgGlow;
		public Gradient fgGlowGradient;	

		public Animator balloonAnim;

		public Counter counter;
		private Vector3 _counterOrgPos;

		public System.Action<int> OnAddedTimeComplete;
		public System.Action OnBalloonAnimationComplete;


		public void Initialise()
		{
			// Other star types have no counter or added-time label, so they skip this.
			if (type == StarType.Egg || type == StarType.Coin)
			{
				_lblAddedTimeOrgPos = lblAddedTime.rectTransform.localPosition;
				_counterOrgPos = counter.transform.localPosition;
				counter.Initialise();
			}
			Reset();
		}

		public void InitListeners()
		{
			Messenger.AddListener<NSimpleAnimatorEvent>(OnAnimatorEvent, this.gameObject);
		}

		public void Reset()
		{
			grayStar.gameObject.SetActive(false);

			bgGlow.gameObject.SetActive(false);
			bgGlow.color = bgGlowGradient.Evaluate(0);

			goldenStar.gameObject.SetActive(false);
			goldenStar.transform.localScale = Vector3.zero;

			fgGlow.gameObject.SetActive(false);
			fgGlow.color = fgGlowGradient.Evaluate(0);

			if (type == StarType.Egg || type == StarType.Coin)
			{
				lblAddedTime.gameObject.SetActive(false);
				lblAddedTime.transform.localScale = Vector3.zero;
				lblAddedTime.transform.localPosition = _lblAddedTimeOrgPos;

				counter.rectTransform.anchoredPosition = _counterOrgPos;
				counter.rectTransform.localScale = Vector2.one;

				counter.Reset();
			}
		}

		public void SetData(int resultValue, int targetValue, int addedTime)
		{
			_addedTime = addedTime;

			counter.SetData(resultValue, targetValue);

			lblAddedTime.text = "+" + _addedTime;
		}

		public void Show(float delay = 0)
		{
			transform.DOKill();
			// A zero-length scale tween is used as a timer: ShowStart runs once the delay passes.
			// The DOKill above cancels a pending Show or Hide, so the latest call wins.
			transform.DOScale(1, 0).SetDelay(delay).OnStart(ShowStart);
		}

		public void Hide(float delay = 0)
		{
			transform.DOKill();
			transform.DOScale(0, 0).SetDelay(delay);
		}

		private void ShowStart()
		{
			balloonAnim.gameObject.SetActive(true);
			balloonAnim.SetTrigger("Inflate");
		}

		private void PlayFgGlow(float delay = 0)
		{
			fgGlow.DOKill();
			fgGlow.DOGradientColor(fgGlowGradient, 0.8f).SetDelay(delay).SetEase(Ease.InOutQuad).OnStart(delegate
			{
				fgGlow.gameObject.SetActive(true);
			}).OnComplete(PlayFgGlowComplete);
		}

		private void PlayFgGlowComplete()
		{
			fgGlow.gameObject.SetActive(false);
		}

		private void PlayGoldenStar(float delay = 0)
		{
			goldenStar.DOKill();
			goldenStar.transform.DOScale(0.8f, 0.2f).SetDelay(delay).SetEase(Ease.OutQuad).OnStart(delegate
			{
				goldenStar.gameObject.SetActive(true);
			}).OnComplete(PlayGoldenStarComplete);
		}

		private void PlayGoldenStarComplete()
		{
			goldenStar.transform.DOScale(1, 0.8f).SetEase(Ease.OutElastic);
		}

		private void PlayBgGlow(float delay = 0)
		{
			bgGlow.color = bgGlowGradient.Evaluate(0);

			if (_bgTween != null)
			{
				_bgTween.Kill();
				_bgTween = null;
			}

			// Fades through bgGlowGradient over 0.8 s, then PlayBgGlowComplete replaces it with
			// the pulse.
			_bgTween = DOTween.To(() => 0f, x => PlayBgGlowUpdate(x, bgGlowGradient), 1f, 0.8f).SetEase(Ease.InQuad).OnStart(delegate
			{
				bgGlow.gameObject.SetActive(true);
			}).OnComplete(PlayBgGlowComplete);
		}

		private void PlayBgGlowUpdate(float perc, Gradient gradient)
		{
			bgGlow.color = gradient.Evaluate(perc);
		}

		private void PlayBgGlowComplete()
		{
			if (_bgTween != null)
			{
				_bgTween.Kill();
				_bgTween = null;
			}

			// Loops forever (-1) back and forth through the pulse gradient, 2.6 s each way, until
			// a later PlayBgGlow kills it.
			_bgTween = DOTween.To(() => 0f, x => PlayBgGlowUpdate(x, bgGlowPulseGradient), 1f, 2.6f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
		}

		/// <summary>
		/// Called for steps 1, 2 and 3: the label climbs while the egg count reaches the step,
		/// and the star flies away at the first step it misses. With 1 egg, step 2 flies away and
		/// step 3 does nothing.
		/// </summary>
		private void EggStepCounter(int value)
		{
			if (counter.resultValue >= value)
			{
				counter.UpdateLabel(value);
			}
			else if (counter.resultValue == value - 1)
			{
				FlyAway();
			}
		}

		private void StartCoinCounter()
		{
			StartCoroutine(CoinCounter(counter.resultValue, counter.targetValue));			
		}

		private System.Collections.IEnumerator CoinCounter(int resultValue, int targetValue)
		{
			float perCoinStepDuration = 0.05f;
			// Counts up in tens first, then ones. With 23 coins the label shows 10, 20, 21, 22,
			// 23, one step per 0.05 s. With 0 coins the loop breaks at once and the label stays at
			// 0.
			int tens = resultValue / 10 * 10;
			int singles = resultValue % 10;
			int value = 0;

			while (value <= resultValue)
			{
				if (tens > 0)
				{
					value += 10;
					tens -= 10;
				}
				else if (singles > 0)
				{
					value += 1;
					singles -= 1;
				}
				else
				{
					break;
				}
				counter.UpdateLabel(value);
				yield return new WaitForSeconds(perCoinStepDuration);
			}

			// A short result sends the star away only after the count has finished.
			if (resultValue < targetValue)
			{
				FlyAway();
			}
		}

		private void FlyAway()
		{
			grayStar.gameObject.SetActive(true);
			balloonAnim.SetTrigger("FlyAway");

			if (type == StarType.Egg || type == StarType.Coin)
			{
				const float duration = 0.2f;
				const float addedTimeDelay = 0.6f;

				// After 0.6 s the added-time label appears and grows from zero with an elastic
				// ease. It moves to the spline start in 0.2 s before riding the spline.
				lblAddedTime.transform.DOMove(splineAddedTime.GetPositionOnSpline(0), duration).SetDelay(addedTimeDelay).SetEase(Ease.OutQuad).OnStart(delegate
				{
					lblAddedTime.gameObject.SetActive(true);
				}).OnComplete(MoveAddedTimeComplete);

				lblAddedTime.transform.DOScale(1, 0.6f).SetDelay(addedTimeDelay).SetEase(Ease.OutElastic);
			}
		}

		private void MoveAddedTimeComplete()
		{
			Vector3 point = splineAddedTime.SegmentNodes[0].Position;
			point.y = lblAddedTime.transform.position.y;

			// Carries the label along the whole spline over 1.2 s.
			DOTween.To(() => 0f, x => MoveAddedTimeToTotalTimeUpdate(x), 1f, 1.2f).SetEase(Ease.InOutExpo).OnComplete(MoveAddedTimeToTotalTimeComplete);
		}

		private void MoveAddedTimeToTotalTimeUpdate(float percent)
		{
			lblAddedTime.transform.position = splineAddedTime.GetPositionOnSpline(percent);

			// At 85% of the ride the label shrinks away and the added time is reported, once per
			// flight.
			if (!_hasScaledAddedTime && percent >= 0.85f)
			{
				_hasScaledAddedTime = true;
				lblAddedTime.transform.DOScale(0, 0.3f).SetEase(Ease.OutQuad);

				OnAddedTimeComplete(_addedTime);
			}
		}

		private void MoveAddedTimeToTotalTimeComplete()
		{
			_hasScaledAddedTime = false;
		}

		private void OnAnimatorEvent(NSimpleAnimatorEvent msg)
		{
			// Step 2 reveals the counter. Steps 3 to 5 count, with coins all at step 3 and eggs
			// one per step. Step 6 plays the golden star and glows, and explodes the counter on
			// counting stars.
			if (msg.animEvent == AnimatorEvent.ScoreBalloonStep2)
			{
				if (type == StarType.Egg || type == StarType.Coin)
				{
					counter.Show(0.37f);
				}
			}
			else if (msg.animEvent == AnimatorEvent.ScoreBalloonStep3)
			{
				if (type == StarType.Egg)
				{
					EggStepCounter(1);
				}
				else if (type == StarType.Coin)
				{
					StartCoinCounter();
				}
			}
			else if (msg.animEvent == AnimatorEvent.ScoreBalloonStep4)
			{
				if (type == StarType.Egg)
				{
					EggStepCounter(2);
				}
			}
			else if (msg.animEvent == AnimatorEvent.ScoreBalloonStep5)
			{
				if (type == StarType.Egg)
				{
					EggStepCounter(3);
				}
			}
			else if (msg.animEvent == AnimatorEvent.ScoreBalloonStep6)
			{
				PlayFgGlow();
				PlayGoldenStar();
				PlayBgGlow(0.1f);

				if (type == StarType.Egg || type == StarType.Coin)
				{
					counter.Explode();
				}
			}
			else if (msg.animEvent == AnimatorEvent.ScoreBalloonAnimationComplete)
			{
				if (OnBalloonAnimationComplete != null)
				{
					OnBalloonAnimationComplete();
				}
			}
		}
	}
}
