using UnityEngine;

using Egg.Managers;

namespace Egg.UI.Buttons
{
	public class UnlockAllLevelsButton : BasicButton
	{
		public LevelMenu levelMenu;
		public int index;

		private int _numButtons; 
		private static int _correctClickIndex = -1; //Static to allow for self couting button clicks so secret code button accepts only one press of the buttons
		private static float _countdownTime = -1; //Set a time limit per pattern so any button mashes do not count

		protected override void Awake()
		{
			base.Awake();

			target.localScale = _orgTargetScale; //Needs to not be scaled down like the parent button
			// Counts every sibling. With 4 buttons, indexes 0, 1, 2, 3 pressed in order within 3
			// seconds unlock all levels.
			_numButtons = transform.parent.childCount;
		}

		private void Update()
		{
			//One of the buttons is responsible for resetting the countdown 
			if( index != 0 ) { return; } 


			//Do nothing if the button isn't active
			if( _countdownTime == -1 ) { return; }

			//Otherwise update the countdown and check for expiry
			_countdownTime -= Time.deltaTime;
			if( _countdownTime <= 0 ) { ResetUnlock(); }
		}

		private static void ResetUnlock()
		{
			_countdownTime = -1;
			_correctClickIndex = -1;
		}

		protected override void OnClickHandler()
		{
			//First click sets timer otherwise increment correctClickIndex 
			if( _correctClickIndex == -1 ) { _correctClickIndex = 0; _countdownTime = 3; } //3 seconds to perform the pattern
			else { _correctClickIndex++; }

			//Final check is whether to unlock or reset the button patternination
			if( _correctClickIndex == index )
			{
				if( _correctClickIndex == _numButtons-1 ) //Pattern complete
				{ 
					ResetUnlock();
					SaveManager.EnableAllLevels(); //Save data and game logic
					levelMenu.UnlockAllLevels(); //UI Only
				}
			}
			else //Oops! Keep up the pattern!
			{
				ResetUnlock();
			}
		}
	}
}
