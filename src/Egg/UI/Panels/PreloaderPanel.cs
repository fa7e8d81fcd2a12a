using Egg.Messages;
using SollaVik;

namespace Egg.UI.Panels
{
	/// <summary>
	/// The loading screen shown while scenes load; its face talks while it is up.
	/// </summary>
	public class PreloaderPanel : BasePanel
	{
		private ATogglePreloaderFaceTalking _talkingMsg = new ATogglePreloaderFaceTalking();

		protected override void ShowStart()
		{
			base.ShowStart();
			_talkingMsg.isTalking = true;
			Messenger.Dispatch(_talkingMsg);
		}

		protected override void HideStart()
		{
			base.HideStart();
			_talkingMsg.isTalking = false;
			Messenger.Dispatch(_talkingMsg);
		}
	}
}
