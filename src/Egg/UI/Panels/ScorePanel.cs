/*
 * Shows the end-of-level result. An NNewScoreData message becomes a penalised time score, a star
 * count and a prepared NPostScore message, and the penalty seconds are then animated onto the
 * displayed time. The egg and coin Star widgets raise events when their added-time display ends,
 * and those events start coroutines that tick the shown time upward. The last punch animation
 * reveals a new best, or the coin star's balloon event does so when nothing was added. The score
 * is posted at most once per Show, by whichever comes first of balloon completion, a button, pause
 * or quit.
 */
using System;
using System.Collections;
using DG.Tweening;
using Egg.Messages;
using Egg.UI.Buttons;
using Egg.UI.Panels.Score;
using Egg.Managers;
using Egg.Utils;
using SollaVik;
using TMPro;
using UnityEngine;

namespace Egg.UI.Panels
{
	public class ScorePanel : BasePanel
	{
		public TextMeshProUGUI txtTitle;
		public Star starLevelComplete;
		public Star starEgg;
		public Star starCoin;
		public TextMeshProUGUI txtScoreTime;
		/// <summary>
		/// Displayed time. It starts at the raw duration and the add-time coroutines raise it one
		/// second per tick until it reaches _newTime.
		/// </summary>
		private float _scoreTime;
		public RectTransform bestScoreHolder;
		public TextMeshProUGUI txtBestScoreTime;
		public Secret secret;

		public BasicButton btnRetry;
		public BasicButton btnMenu;
		public BasicButton btnLeaderboards;
		public BasicButton btnNext;
		
		/// <summary>
		/// Penalised score: the raw duration plus the egg and coin penalties.
		/// </summary>
		private float _newTime;
		/// <summary>
		/// Saved best time for the level, where -1 means none is saved yet.
		/// </summary>
		private float _currentBestTime;
		
		// Egg.
		public int eggMaxTarget = 3;
		/// <summary>
		/// Seconds added for each missing golden egg.
		/// </summary>
		public int eggPenaltyTime = 30;
		
		/// <summary>
		/// The egg and coin flags let the two counting coroutines overlap and still send a single
		/// start message and a single stop message.
		/// </summary>
		private bool _isCountingEggTime;
		
		// Coin.
		public int coinMaxTarget = 50;
		/// <summary>
		/// Flat seconds added on top of any nonzero coin penalty, while coinPenaltyTime is charged
		/// per missing coin.
		/// </summary>
		public int coinMinPenaltyTime = 10;
		public int coinPenaltyTime = 1;
		
		private bool _isCountingCoinTime;
		/// <summary>
		/// Only the coin coroutine is kept here, so HideComplete can stop it.
		/// </summary>
		private Coroutine _addTimeRoutine;

		private bool _isScorePosted;

		/// <summary>
		/// These message objects are reused for every dispatch; OnNewScoreData fills _postScoreMsg
		/// and PostScore sends it.
		/// </summary>
		private NPostScore _postScoreMsg = new NPostScore();
		private AToggleScoreTimeTicking _scoreTimeTickMsg = new AToggleScoreTimeTicking();
		private ANewBestTime _newBestTimeMsg = new ANewBestTime();

		public override void Init()
		{
			base.Init();

			btnRetry.ResetForShowHide();
			btnLeaderboards.ResetForShowHide();
			btnNext.ResetForShowHide();
			btnMenu.ResetForShowHide();

			btnRetry.OnClickDelayed += OnClickRetryHandler;
			btnLeaderboards.OnClickDelayed += OnClickLeaderboardsHandler;
			btnNext.OnClickDelayed += OnClickNextHandler;
			btnMenu.OnClickDelayed += OnClickMenuHandler;

			starLevelComplete.Initialise();
			starEgg.Initialise();
			starEgg.OnAddedTimeComplete += OnEggAddedTimeCompleteHandler;
			starCoin.Initialise();
			starCoin.OnAddedTimeComplete += OnCoinAddedTimeCompleteHandler;
			starCoin.OnBalloonAnimationComplete += OnBalloonAnimationCompleteHandler;
			secret.Initialise();

			InitListeners();
		}

		public override void InitListeners()
		{
			base.InitListeners();

			Messenger.AddListener<NNewScoreData>(OnNewScoreData);

			Messenger.AddListener<NTextManagerLoadComplete>(OnTextManagerLoadComplete);

			starLevelComplete.InitListeners();
			starEgg.InitListeners();
			starCoin.InitListeners();
			secret.InitListeners();
		}

		public override void Show(float delay = 0, Action callbackShowComplete = null)
		{
      // Reset for each showing so the new result can be posted once.
      _isScorePosted = false;

			_isCountingEggTime = false;
			_isCountingCoinTime = false;
			
			starLevelComplete.Reset();
			starEgg.Reset();
			starCoin.Reset();
			
			// Plain title; OnTextManagerLoadComplete rebuilds it with the localized separator in
			// upper case when the language reloads.
			txtTitle.text = (LoadManager.currentLevel.index + 1) + ": " +TextManager.GetLevelTitle(LoadManager.currentLevel.levelID);
			
			secret.lblBalloonLetter.text = LoadManager.currentLevel.baloonLetter;
			
			base.Show(delay, callbackShowComplete);
		}

		public override void Back(float delay = 0, Action callbackHideComplete = null)
		{
			// Back does the same as the menu button: it posts the score, stops the ticking and
			// loads the main scene with false where Next passes true.
			OnClickMenuHandler(null);
		}

		protected override void HideComplete()
		{
			base.HideComplete();

			// Stops the coin counting if the panel hides while it is still running.
			if (_addTimeRoutine != null)
			{
				StopCoroutine(_addTimeRoutine);
			}
		}

		private void PostScore()
		{
			if (_isScorePosted)
			{
				return;
			}

			_isScorePosted = true;
			
			Messenger.Dispatch(_postScoreMsg);		
		}

		private void OnApplicationQuit()
		{
			PostScore();
		}

		// Unity mobile callbacks.
		private void OnApplicationPause()
		{
			PostScore();
		}

		private void OnClickRetryHandler(BasicButton btn)
		{
			PostScore();

			// Listeners are told the score timer has stopped ticking before the level reloads.
			_scoreTimeTickMsg.isStarting = false;
			Messenger.Dispatch(_scoreTimeTickMsg);
			
			LoadManager.ReloadCurrentLevel();
		}

		private void OnClickLeaderboardsHandler(BasicButton btn)
		{
			GameServerManager.ShowLeaderboard(LoadManager.currentLevel.levelID);
		}

		private void OnClickNextHandler(BasicButton btn)
		{
			PostScore();

			_scoreTimeTickMsg.isStarting = false;
			Messenger.Dispatch(_scoreTimeTickMsg);
			
			LoadManager.LoadMain(true);
		}

		private void OnClickMenuHandler(BasicButton btn)
		{
			PostScore();

			_scoreTimeTickMsg.isStarting = false;
			Messenger.Dispatch(_scoreTimeTickMsg);
			
			LoadManager.LoadMain(false);
		}

		private void OnNewScoreData(NNewScoreData msg)
		{	
			// Egg.
			int tmpAddedEggTime = (eggMaxTarget - msg.numGoldenEggs) * eggPenaltyTime;
			
			starEgg.SetData(msg.numGoldenEggs, eggMaxTarget, tmpAddedEggTime);
			
			txtScoreTime.text = msg.duration.FormatTimeToString();
			_scoreTime = msg.duration;
			
			// Coin.
			int tmpAddedCoinTime = Mathf.Clamp(coinMaxTarget - msg.numCoins, 0, coinMaxTarget) * coinPenaltyTime;
			tmpAddedCoinTime = tmpAddedCoinTime == 0 ? 0 : tmpAddedCoinTime + coinMinPenaltyTime;
			
			starCoin.SetData(msg.numCoins, coinMaxTarget, tmpAddedCoinTime);
			
			// Score.
			_newTime = msg.duration + tmpAddedEggTime + tmpAddedCoinTime;
			
			// Stars.
			int tmpNumStars = 1;
			
			if (msg.numGoldenEggs == eggMaxTarget)
			{
				tmpNumStars++;
			}
			
			if (msg.numCoins >= coinMaxTarget)
			{
				tmpNumStars++;
			}
			
			// Current best time.
			_currentBestTime = SaveManager.GetHighscoreTimeCurrentLevel();
			
			if (_currentBestTime  == -1)
			{
				txtBestScoreTime.text = "--:--";
			}
			else
			{
				txtBestScoreTime.text = _currentBestTime.FormatTimeToString();
			}
			
			_postScoreMsg.duration = msg.duration;
			_postScoreMsg.numCoins = msg.numCoins;
			_postScoreMsg.numGoldenEggs = msg.numGoldenEggs;
			_postScoreMsg.timeScore = _newTime;
			_postScoreMsg.numStars = tmpNumStars;
			_postScoreMsg.hasFoundSecret = secret.hasFoundSecret;
			// It is a new best when none is saved or the penalised time beats the saved one; a tie
			// is not a new best.
			_postScoreMsg.newBest = (_currentBestTime == -1 || _newTime < _currentBestTime);
		}
		
		private void OnTextManagerLoadComplete(NTextManagerLoadComplete msg)
		{
			if (!_isShowing)
			{
				return;
			}
			
			// Reads the separator from the localized text data and uppercases the whole title.
			txtTitle.text = ((LoadManager.currentLevel.index + 1) + (string)TextManager.GetTextData()["startLevelPanel"]["titleSeperator"] +TextManager.GetLevelTitle(LoadManager.currentLevel.levelID)).ToUpper();
		}

		/// <summary>
		/// Egg counting always sends the ticking-started message, while coin counting sends it only
		/// if egg counting isn't already running.
		/// </summary>
		private void OnEggAddedTimeCompleteHandler(int addedTime)
		{
			_isCountingEggTime = true;
			
			_scoreTimeTickMsg.isStarting = true;
			Messenger.Dispatch(_scoreTimeTickMsg);
			
			StartCoroutine(AddEggTime(addedTime));
		}
		
		private IEnumerator AddEggTime(int addedTime)
		{
			// Spreads the whole penalty over about one second, so 60 added seconds wait 1/60 s per
			// step. With zero the loop never runs, and only the flag and stop-message handling
			// take place.
			float waitStepDuration = 1f/addedTime;
			
			while (addedTime > 0)
			{
				_scoreTime++;
				
				txtScoreTime.text = _scoreTime.FormatTimeToString();
				PunchScaleScoreTime();
				
				addedTime--;
				
				yield return new WaitForSeconds(waitStepDuration);
			}
			
			_isCountingEggTime = false;
			
			// Only the last of the two counters to finish sends the ticking-stopped message.
			if (!_isCountingCoinTime)
			{
				_scoreTimeTickMsg.isStarting = false;
				Messenger.Dispatch(_scoreTimeTickMsg);
			}
		}

		private void PunchScaleScoreTime()
		{
			// Killing the running punch without completing it skips its OnComplete, so
			// AnimateNewBestTime fires only once the final step's punch plays out.
			txtScoreTime.transform.DOKill();
			txtScoreTime.transform.localScale = Vector3.one;
			txtScoreTime.transform.DOPunchScale(Vector3.one * 0.3f, 0.7f).OnComplete(AnimateNewBestTime);
		}

		private void AnimateNewBestTime()
		{
			// Uses the same new-best test as the posted newBest flag, and also dispatches
			// ANewBestTime for listeners.
			if (_currentBestTime == -1 || _currentBestTime > _newTime)
			{
				txtBestScoreTime.text = _newTime.FormatTimeToString();
				
				bestScoreHolder.transform.DOKill();
				bestScoreHolder.transform.localScale = Vector3.one;
				bestScoreHolder.transform.DOPunchScale(Vector3.one * 0.9f, 0.7f);
				
				Messenger.Dispatch(_newBestTimeMsg);
			}
		}

		private void OnCoinAddedTimeCompleteHandler(int addedTime)
		{
			_isCountingCoinTime = true;
			
			if (!_isCountingEggTime)
			{
				_scoreTimeTickMsg.isStarting = true;
				Messenger.Dispatch(_scoreTimeTickMsg);
			}
			
			_addTimeRoutine = StartCoroutine(AddCoinTime(addedTime));
		}
		
		private IEnumerator AddCoinTime(int addedTime)
		{
			float waitStepDuration = 1f/addedTime;
			
			while (addedTime > 0)
			{
				_scoreTime++;
				
				txtScoreTime.text = _scoreTime.FormatTimeToString();
				PunchScaleScoreTime();
				
				addedTime--;
				
				yield return new WaitForSeconds(waitStepDuration);
			}
			
			_isCountingCoinTime = false;
			
			if (!_isCountingEggTime)
			{
				_scoreTimeTickMsg.isStarting = false;
				Messenger.Dispatch(_scoreTimeTickMsg);
			}
			
			// Cleared once the count has ended.
			_addTimeRoutine = null;
		}

		private void OnBalloonAnimationCompleteHandler()
		{
			PostScore();
			
			// When no penalty was added, no punch ever runs, so the best-time check is triggered
			// here instead.
			if (_scoreTime == _newTime)
			{
				AnimateNewBestTime();
			}
		}
	}
}
