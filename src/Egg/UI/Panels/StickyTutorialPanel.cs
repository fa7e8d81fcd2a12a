/*
 * Tutorial overlay that freezes the game while shown: starting to show sets Time.timeScale to 0
 * and dispatches a paused message, and finishing the hide restores 1 and dispatches unpaused.
 */
using Egg.Messages;
using SollaVik;
using Egg.UI.Buttons;
using Egg.UI.Panels;
using TMPro;
using UnityEngine;

namespace Egg.UI.Panels
{
	public class StickyTutorialPanel : BasePanel
	{
		public BasicButton btnClose;
		public TextMeshProUGUI title, subtitle;
		
		/// <summary>
		/// Static, so every instance reuses one message object.
		/// </summary>
		static APauseUnpause _pauseMsg = new APauseUnpause();

		public override void Init()
		{
			base.Init();
			
			btnClose.OnClickDelayed += OnClickCloseHandler;
		}

		protected override void ShowStart()
		{
			base.ShowStart();
			
			Time.timeScale = 0;
			
			_pauseMsg.paused = true;
			Messenger.Dispatch(_pauseMsg);
		}

		protected override void HideComplete()
		{
			base.HideComplete();
			
			Time.timeScale = 1;
			
			_pauseMsg.paused = false;
			Messenger.Dispatch(_pauseMsg);
		}

		private void OnClickCloseHandler(BasicButton btn)
		{
			Hide();
		}
	}
}
