/*
 * Label button whose Show does nothing until SaveManager.hasPlayedFirstLevel is true.
 */
using UnityEngine;
using DG.Tweening;
using Egg.Managers;

namespace Egg.UI.Buttons
{
	public class PausePanelMenuButton : LabelButton
	{
		public override void Show (float delay = 0)
		{
			if (!SaveManager.hasPlayedFirstLevel) { return; }
			base.Show(delay);
		}
	}
}
