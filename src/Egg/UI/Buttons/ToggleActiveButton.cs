/*
 * A label button whose Show runs only while isActive is set.
 */
using UnityEngine;

namespace Egg.UI.Buttons
{
	public class ToggleActiveButton : LabelButton
	{
		public bool isActive { get; set; }

		public override void Show(float delay=0)
		{
			if( !isActive ) { return; }
			base.Show(delay);
		}
	}
}
