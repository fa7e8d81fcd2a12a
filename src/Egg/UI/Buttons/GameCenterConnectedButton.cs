/*
 * Label button that stays hidden until the game service is connected. Until then, Show subscribes
 * to the connection message instead of showing. When the message arrives, the button unsubscribes
 * and shows with no delay.
 */
using UnityEngine;
using DG.Tweening;
using SollaVik;

namespace Egg.UI.Buttons
{
	public class GameCenterConnectedButton : LabelButton
	{
		public override void Show (float delay = 0)
		{
			if (!Egg.Managers.GameServerManager.IsConnectedToGameServices)
			{
				Messenger.AddListener<Egg.Messages.NConnectedGameService>(ConnectedGameService);
				return;
			}

			base.Show (delay);
		}

		public void ConnectedGameService(Egg.Messages.NConnectedGameService msg)
		{
			Messenger.RemoveListener<Egg.Messages.NConnectedGameService>(ConnectedGameService);
			Show ();
		}
	}
}
