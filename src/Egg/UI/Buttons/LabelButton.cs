/*
 * Button with a text label. SetLabel writes the same text to the optional shadow text so the two
 * stay in sync.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Egg.UI.Buttons
{
	public class LabelButton : BasicButton
	{
		public Text					txtLabel;
		public Text					txtLabelShadow;
		
		public string label { get { return txtLabel.text; } }

		public void SetLabel(string label)
		{
			txtLabel.text 	= label;
			if (txtLabelShadow != null) { txtLabelShadow.text = label; }
		}
	}
}
