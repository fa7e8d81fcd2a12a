/*
 * Shows the in-game pause panel with the level title, collected coins, golden egg pieces, current
 * time and best time. Init sizes one piece counter per egg UI, wires the buttons and resets the
 * counts; message handlers keep coin and egg counts current during play, and PopulateData copies
 * them into the UI when showing starts. Showing sets Time.timeScale to 0 and dispatches a paused
 * message; a finished hide restores 1 and dispatches unpaused, while restart and main menu
 * dispatch unpaused and load directly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

using SollaVik;

using Egg.Managers;
using Egg.Messages;
using Egg.UI.Buttons;
using Egg.UI.Game;
using Egg.UI.Panels;
using Egg.Utils;

namespace Egg.UI.Panels
{
	public class PauseGamePanel : BasePanel
	{
		#region properties
		public BasicButton btnPlay;
		public BasicButton btnSettings;
		public TextMeshProUGUI txtCoins;
		public TextMeshProUGUI txtTitle;
		public List<GoldenEggUI> eggs;
		/// <summary>
		/// One piece count per entry in eggs, same order; built in Init, so Reset and the egg
		/// handlers need Init to have run.
		/// </summary>
		private List<int> _activeEggs;
		public TextMeshProUGUI txtCurrentTime;
		public TextMeshProUGUI txtBestTime;
		
		public LabelButton btnContinue;
		public LabelButton btnRestart;
		public LabelButton btnLeaderboard;
		public LabelButton btnMainMenu;
		/// <summary>
		/// Shown in txtCoins as soon as it changes, unlike egg pieces, which reach the UI only in
		/// PopulateData.
		/// </summary>
		private int _currentCoinCounter;
		#endregion properties
		
		#region messages
		private readonly static APauseUnpause _pauseMsg = new APauseUnpause();
		#endregion messages

		#region init methods
		public override void Init()
		{
			base.Init();
			_activeEggs = new List<int>();
			int length = eggs.Count;
			for( int i = 0; i < length; i++ )
			{
				_activeEggs.Add(0);
			}
			
			// Play and Continue share one handler; both only hide the panel.
			btnPlay.OnClickDelayed += OnClickContinueHandler;
			btnSettings.OnClickDelayed += OnClickSettingsHandler;
			
			btnContinue.OnClickDelayed += OnClickContinueHandler;
			btnRestart.OnClickDelayed += OnClickRestartHandler;
			btnMainMenu.OnClickDelayed += OnClickMainMenuHandler;
			btnLeaderboard.OnClickDelayed += OnClickLeaderboardHandler;
			
			Reset();
		}

		public override void InitListeners()
		{
			base.InitListeners();
			
			Messenger.AddListener<NCoinPiecePickup>( OnCoinPiecePickup, null );
			Messenger.AddListener<NCoinRemove>( OnCoinRemove, null );
			
			Messenger.AddListener<NGoldenEggPiecePickup>( OnGoldenEggPiecePickup, null );
			Messenger.AddListener<NGoldenEggRemove>( OnGoldenEggRemove, null );
				
			Messenger.AddListener<NTextManagerLoadComplete>( OnTextManagerLoadComplete, null );
		}
		#endregion init methods

		public void Reset()
		{
			_currentCoinCounter = 0;
			txtCoins.text = _currentCoinCounter.ToString();
			int length = eggs.Count;
			for( int i = 0; i < length; i++ )
			{
				_activeEggs[ i ] = 0;
			}
		}
		
		#region show/hide logic
		public override void Show(float delay = 0, System.Action callbackShowComplete = null)
		{
			UIController.instance.HidePauseButtonInGameUI();
			base.Show(delay, callbackShowComplete);
		}
		
		public override void Hide(float delay = 0, System.Action callbackHideComplete = null)
		{
			UIController.instance.ShowPauseButtonInGameUI();
			base.Hide(delay, callbackHideComplete);
		}
		
		protected override void ShowStart()
		{
			base.ShowStart();
			PopulateData();

			// Pairs with HideComplete, so time resumes when the hide finishes, not when Hide is
			// called.
			Time.timeScale = 0;
			_pauseMsg.paused = true;
			Messenger.Dispatch( _pauseMsg );
		}
		
		protected override void HideComplete()
		{
			base.HideComplete();

			Time.timeScale = 1;
			_pauseMsg.paused = false;
			Messenger.Dispatch( _pauseMsg );
		}
		#endregion show/hide logic

		private void PopulateData()
		{
			int length = eggs.Count;
			for( int i = 0; i < length; i++ )
			{
				GoldenEggUI egg = eggs[ i ];
				egg.SetPieceCount( _activeEggs[i] );
			}

			// Reuses the text-loaded handler to fill the title; it changes nothing while
			// _isShowing is false.
			OnTextManagerLoadComplete( null );
			
			txtCurrentTime.text = StringUtils.FormatTimeToString( UIController.instance.GetCurrentGameTime(), false );
			
			float bestTime = SaveManager.GetHighscoreTimeCurrentLevel();
			if( bestTime == -1 )
			{
				// NOTE :: -1 should be considered as infinity
				txtBestTime.text = "--:--";
			}
			else
			{
				txtBestTime.text = StringUtils.FormatTimeToString( bestTime, false );
			}
		}
		
		#region message handlers
		private void OnCoinPiecePickup( NCoinPiecePickup msg )
		{
			// Only the first piece of a coin counts, so a coin in several pieces adds one.
			if( msg.isFirstPiece )
			{
				_currentCoinCounter++;
				txtCoins.text = _currentCoinCounter.ToString();
			}
		}
		
		private void OnCoinRemove( NCoinRemove msg )
		{
			// No lower bound: a removal without a counted pickup takes the count below 0.
			_currentCoinCounter--;
			txtCoins.text = _currentCoinCounter.ToString();
		}
		
		private void OnGoldenEggPiecePickup( NGoldenEggPiecePickup msg )
		{
			// eggIndex must be below the number of eggs, since the list has one entry per egg.
			_activeEggs[ msg.eggIndex ]++;
		}
		
		private void OnGoldenEggRemove( NGoldenEggRemove msg )
		{
			// Removing an egg clears all its collected pieces, not just one.
			_activeEggs[ msg.eggIndex ] = 0;
		}
		
		private void OnTextManagerLoadComplete( NTextManagerLoadComplete msg )
		{
			if( !_isShowing )
				return;

			// Joins index+1, a localized separator and the level title, so index 0 gives a title
			// starting with 1; the next line uppercases it.
			txtTitle.text = ( LoadManager.currentLevel.index+1 ) + (string)TextManager.GetTextData()[ "startLevelPanel" ][ "titleSeperator" ] + TextManager.GetLevelTitle( LoadManager.currentLevel.levelID );
			txtTitle.text = txtTitle.text.ToUpper();
		}
		#endregion message handlers

		#region on click handlers
		private void OnClickSettingsHandler( BasicButton btn )
		{
			UIController.instance.Show<SettingsPanel>();
		}
			
		private void OnClickContinueHandler( BasicButton btn )
		{
			Hide();
		}
		
		private void OnClickRestartHandler( BasicButton btn )
		{
			// Sends unpaused without going through Hide; Time.timeScale is not changed here.
			_pauseMsg.paused = false;
			Messenger.Dispatch( _pauseMsg );
			LoadManager.ReloadCurrentLevel();
		}
		
		private void OnClickMainMenuHandler( BasicButton btn )
		{
			_pauseMsg.paused = false;
			Messenger.Dispatch( _pauseMsg );
			LoadManager.LoadMain();
		}
		
		private void OnClickLeaderboardHandler( BasicButton btn )
		{
			GameServerManager.ShowLeaderboard( LoadManager.currentLevel.levelID );
		}
		#endregion on click handlers
	}
}
