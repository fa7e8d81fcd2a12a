/*
 * Drives the in-game HUD: the level timer, the coin counter, the golden egg pieces, the boss
 * hearts and the pause button. Init must be called first, because it builds the heart pool and
 * subscribes to the level, coin, golden egg and boss messages. After that, incoming messages
 * update the shown counts. When a level completes, the timer, coin count and number of full eggs
 * are packed into one score message and dispatched.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using Egg.Messages;
using Egg.UI.Buttons;
using Egg.UI.Game;
using Egg.UI.Panels;
using SollaVik;

namespace Egg.UI {
	public class GameUI : ExposedBehaviour {

		public GameTimer gameTimer;
		public GameCountdownTimer gameCountdownTimer;
		public RectTransform coinCounterTransform;
		public TextMeshProUGUI coinCounterLabel;
		/// <summary>
		/// Coin count shown in the label and copied into the score message. It is incremented only
		/// on a coin's first piece and decremented on every removal.
		/// </summary>
		private int _currentCoinCounter;
		public List<GoldenEggUI> goldenEggs;
		public Transform bossHeartsHolder;
		public BossHeartUI bossHeartPrefab;
		/// <summary>
		/// Parent object for unused hearts. It is kept inactive, so any heart parented under it
		/// stays hidden.
		/// </summary>
		private GameObject _bossHeartPoolHolder;
		/// <summary>
		/// Hearts shown for the current boss, in show order. OnUpdateBossLives treats an index in
		/// this list as a life number.
		/// </summary>
		private List<BossHeartUI> _currentHearts;
		public BasicButton btnPause;
		public List<BasePanelAnimData> elements;

		/// <summary>
		/// One instance, overwritten and dispatched again on each level completion.
		/// </summary>
		private NNewScoreData _scoreMsg = new NNewScoreData();

		public void Init() {
			
			// The HUD starts hidden until Show or SetEnabled activates it.
			gameObject.SetActive(false);

			gameTimer.Stop();

			UpdateCoinCounter(0);
			ResetGoldenEggCounter();

			// boss hearts

			_bossHeartPoolHolder = new GameObject();
			_bossHeartPoolHolder.SetActive(false);
			_bossHeartPoolHolder.name = "Boss Heart Pool";
			_bossHeartPoolHolder.transform.SetParent(transform);
			_bossHeartPoolHolder.transform.localPosition = Vector3.zero;
			_bossHeartPoolHolder.transform.localEulerAngles = Vector3.zero;
			_bossHeartPoolHolder.transform.localScale = Vector3.one;

			// Must run after the pool holder exists, because it moves heart children into it.
			InitBossLives();

			// buttons

			btnPause.OnClickDelayed = null;
			btnPause.OnClickDelayed += OnClickPauseHandler;
			btnPause.Show();

			// listeners

			Messenger.AddListener<NLevelLoaded>(OnLevelLoaded);
			Messenger.AddListener<NLevelStarted>(OnLevelStarted);
			Messenger.AddListener<NLevelCompleted>(OnLevelCompleted);

			Messenger.AddListener<NCoinPiecePickup>(OnCoinPiecePickup);
			Messenger.AddListener<NCoinRemove>(OnCoinRemove);

			Messenger.AddListener<NGoldenEggPiecePickup>(OnGoldenEggPiecePickup);
			Messenger.AddListener<NGoldenEggRemove>(OnGoldenEggRemove);

			Messenger.AddListener<CBossLivesShowUI>(OnShowBossLives);
			Messenger.AddListener<CBossLivesUpdateUI>(OnUpdateBossLives);

		}

		private void Update() {
			// The timer is advanced from here, so it stops while this GameObject is inactive,
			// since Unity does not call Update on inactive objects.
			gameTimer.ManualUpdater();
		}

		public void SetEnabled(bool isEnabled) {
			gameObject.SetActive(isEnabled);
			if (isEnabled) {
				btnPause.Show();
			}
		}

		public void Show(float delay = 0) {
			
			gameObject.SetActive(true);

			int n = elements.Count;
			float delayDelta = 0;

			// Entrance animations are staggered: each element starts at the running delay, which
			// then grows by that element's own delay, with negatives clamped to zero. With a start
			// of 0.5 and element delays 0.2, -1 and 0.3, the elements start at 0.5, 0.7 and 0.7.
			for (int i = 0; i < n; i++) {
				elements[i].Initialise(true);

				elements[i].Show(delay);

				delayDelta = elements[i].delay;
				delayDelta = delayDelta < 0f ? 0f : delayDelta;
				delay += delayDelta;
			}

		}

		private void UpdateCoinCounter(int value) {
			_currentCoinCounter = value;
			coinCounterLabel.text = value.ToString();
		}

		private void ResetGoldenEggCounter() {
			int n = goldenEggs.Count;
			for (int i = 0; i < n; i++) {
				goldenEggs[i].ResetPieceCount();
			}
		}

		private void InitBossLives() {
			_currentHearts = new List<BossHeartUI>();
			PoolActiveHearts();
		}

		private void PoolActiveHearts() {
			int n = bossHeartsHolder.childCount;
			// Iterates backward because reparenting or destroying a child removes it from
			// bossHeartsHolder and shifts the later indices. Children without a BossHeartUI are
			// destroyed instead of pooled.
			for (int i = n - 1; i >= 0; i--) {
				Transform child = bossHeartsHolder.GetChild(i);
				BossHeartUI ui = child.GetComponent<BossHeartUI>();
				if (ui != null) {
					child.SetParent(_bossHeartPoolHolder.transform);
					child.gameObject.SetActive(false);
				} else {
					DestroyImmediate(child.gameObject);
				}
			}
		}

		#region messages

		private void OnLevelLoaded(NLevelLoaded msg) {
			ResetGoldenEggCounter();
		}

		private void OnLevelStarted(NLevelStarted msg) {
			gameTimer.Play();
		}

		private void OnLevelCompleted(NLevelCompleted msg) {
			gameTimer.Pause();
			_scoreMsg.duration = gameTimer.currentTime;
			_scoreMsg.numCoins = _currentCoinCounter;
			int numGoldenEggs = 0;
			// Only eggs whose pieces are complete (isFull) count toward the score.
			for (int i = 0, m = goldenEggs.Count; i < m; i++) {
				numGoldenEggs += goldenEggs[i].isFull ? 1 : 0;
			}
			_scoreMsg.numGoldenEggs = numGoldenEggs;

			Messenger.Dispatch(_scoreMsg);

		}

		private void OnCoinPiecePickup(NCoinPiecePickup msg) {
			if (msg.isFirstPiece) {
				_currentCoinCounter++;
				UpdateCoinCounter(_currentCoinCounter);
			}
			// Every piece punches the counter. Killing the running tween and resetting the scale
			// keeps rapid pickups from stacking the punch offsets.
			coinCounterTransform.DOKill();
			coinCounterTransform.localScale = Vector3.one;
			coinCounterTransform.DOPunchScale(Vector3.one * 0.3f, 0.7f, 6, 0.2f);
		}

		private void OnCoinRemove(NCoinRemove msg) {
			_currentCoinCounter--;
			UpdateCoinCounter(_currentCoinCounter);
		}

		private void OnGoldenEggPiecePickup(NGoldenEggPiecePickup msg) {
			// eggIndex indexes goldenEggs directly, so it must be within the list's range.
			GoldenEggUI egg = goldenEggs[msg.eggIndex];
			egg.AddPiece();
			egg.transform.DOKill();
			egg.transform.localScale = Vector3.one;
			egg.transform.DOPunchScale(Vector3.one * 0.3f, 0.7f, 6, 0.2f);
		}

		private void OnGoldenEggRemove(NGoldenEggRemove msg) {
			GoldenEggUI egg = goldenEggs[msg.eggIndex];
			egg.ResetPieceCount();
		}

		private void OnShowBossLives(CBossLivesShowUI msg) {
			// Every heart goes back to the pool first. Pooled hearts are then reused from the last
			// child, and new ones are instantiated for any shortfall, each shown 0.1 s after the
			// previous one. For 5 lives with 3 pooled, the reused hearts show at 0, 0.1 and 0.2,
			// and the new ones at 0.3 and 0.4.
			PoolActiveHearts();
			_currentHearts.Clear();
			float delay = 0f;
			float delayStep = 0.1f;
			int numHeartsLeft = msg.totalNumLives;
			int numPooled = _bossHeartPoolHolder.transform.childCount;
			for (int i = numPooled - 1; i >= 0; i--) {
				if (numHeartsLeft == 0) break;
				Transform child = _bossHeartPoolHolder.transform.GetChild(i);
				child.SetParent(bossHeartsHolder);
				var ui = child.GetComponent<BossHeartUI>();
				ui.Show(delay);
				_currentHearts.Add(ui);
				numHeartsLeft--;
				delay += delayStep;
			}
			for (int i = 0; i < numHeartsLeft; i++) {
				var ui = Instantiate(bossHeartPrefab);
				ui.transform.SetParent(bossHeartsHolder);
				_currentHearts.Add(ui);
				ui.Show(delay);
				delay += delayStep;
			}
		}

		private void OnUpdateBossLives(CBossLivesUpdateUI msg) {
			int oldNumLives = _currentHearts.Count;
			int newNumLives = msg.numLives;
			int totalNumLives = msg.totalNumLives;

			// Full lives restores every shown heart. Otherwise, hearts below newNumLives Return
			// and the rest Burst; for 5 hearts and 3 lives, hearts 0 to 2 return and 3 to 4 burst.
			// At zero lives, every heart also hides after 2 s.
			if (newNumLives == totalNumLives) {
				// restore boss lives
				for (int i = 0; i < totalNumLives; i++) {
					if (i < oldNumLives) {
						var ui = _currentHearts[i];
						ui.Return();
					}
				}
			} else {
				for (int i = 0; i < oldNumLives; i++) {
					var ui = _currentHearts[i];
					if (i < newNumLives) {
						ui.Return();
					} else {
						ui.Burst();
					}
					if (newNumLives == 0) {
						ui.Hide(2f);
					}
				}
			}

		}

		#endregion

		#region buttons

		private void OnClickPauseHandler(BasicButton btn) {
			UIController.instance.Show<PauseGamePanel>();
		}

		#endregion

	}
}
