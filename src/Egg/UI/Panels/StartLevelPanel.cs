/*
 * Pre-level screen showing a chosen level's title, best time and earned stars, with play,
 * leaderboard and close buttons. SetData must be called with the level before a button or a
 * language reload is handled, because both read the stored LevelData. Play sends an analytics
 * event and then loads the game.
 */
using System.Collections.Generic;
using Egg.Messages;
using Egg.UI.Buttons;
using Egg.UI.Panels.StartLevel;
using Egg.Utils;
using SollaVik;
using Egg.Managers;
using GoogleAnalytics;
using TMPro;
using UnityEngine;
using Languages = Egg.Managers.Languages;

namespace Egg.UI.Panels
{
	public class StartLevelPanel : BasePanel
	{
		public TextMeshProUGUI lblTitle;
		public TextMeshProUGUI lblHighscoreTime;

		public List<Star> stars;

		public BasicButton btnClose;
		public BasicButton btnLeaderboard;
		public BasicButton btnPlay;
		
		public Sprite starDisabledSprite;
		public Sprite starEnabledSprite;

		private LevelData _levelData;
		
		public override void Init()
		{
			base.Init();

			btnClose.OnClickDelayed += OnClickCloseHandler;
			btnLeaderboard.OnClickDelayed += OnClickLeaderboardHandler;
			btnPlay.OnClickDelayed += OnClickPlayHandler;
		}

		public override void InitListeners()
		{
			base.InitListeners();

			Messenger.AddListener<NTextManagerLoadComplete>(OnTextManagerLoadComplete);
		}
		
		public void SetData(LevelData levelData)
		{
			_levelData = levelData; 
			var levelSave = SaveManager.GetLevelData(levelData.levelID);
			
			// Refreshes the title only if the panel is already showing; the title is set again
			// below in every case.
			OnTextManagerLoadComplete(null);

			float hightScore = SaveManager.GetHighscoreTime(levelSave);
			
			// -1 means no saved best time, shown as a placeholder.
			if (hightScore == -1)
			{
				lblHighscoreTime.text = "--:--";
			}
			else
			{
				lblHighscoreTime.text = SaveManager.GetHighscoreTime(levelSave).FormatTimeToString();
			}
			
			var numStars = SaveManager.GetNumStars(levelSave);
			var tmpTotalStars = stars.Count;

			// The first numStars stars are enabled; with 2 earned out of 3 stars, indices 0 and 1
			// light up and index 2 stays disabled.
			for (int i = 0; i < tmpTotalStars; i++)
			{
				var star = stars[i];
				// Initialise only acts on its first call, and its random look is replaced by
				// SetEnabled straight away.
				star.Initialise();
				star.SetEnabled(numStars > i);
			}
			
			lblTitle.text = ((levelData.index + 1) + (string)TextManager.GetTextData()["startLevelPanel"]["titleSeperator"] +TextManager.GetLevelTitle(levelData.levelID)).ToUpper();
		}
		
		private void OnTextManagerLoadComplete(NTextManagerLoadComplete msg)
		{
			if (!_isShowing)
			{
				return;
			}

			lblTitle.text = ((_levelData.index + 1) + (string)TextManager.GetTextData()["startLevelPanel"]["titleSeperator"] +TextManager.GetLevelTitle(_levelData.levelID)).ToUpper();
		}

		private void OnClickCloseHandler(BasicButton btn)
		{
			Hide();
		}

		private void OnClickLeaderboardHandler(BasicButton btn)
		{
			GameServerManager.ShowLeaderboard(_levelData.levelID);
		}

		private void OnClickPlayHandler(BasicButton btn)
		{
			// Logs a "Level" analytics event for this level id before the game loads.
			Client.SendEventHit("Level", _levelData.levelID, "Start");
			
			LoadManager.LoadGame(_levelData);
		}
	}
}
