/*
 * Writes language, music, sound, in-game timer and ghost choices to SaveManager and applies them
 * at once. SetupAfterLoadComplete must run once the saved settings and the Fabric audio manager
 * exist: it syncs the checkboxes, applies the timer, sorts Fabric's group components into music
 * and sound lists and marks the current language. The music and sound handlers mute those lists,
 * so they depend on that setup having run. The choices are written to disk when the panel finishes
 * hiding.
 */
using System.Collections.Generic;
using Egg.Ghost;
using Egg.Managers;
using Egg.UI.Buttons;
using SollaVik;
using UnityEngine;

namespace Egg.UI.Panels
{
	public class SettingsPanel : BasePanel
	{
		public RadioButton btnLangEnglish;
		public RadioButton btnLangNorwegian;
		public RadioButton btnLangSpanish;
		
		public CheckBoxButton chkMusic;
		public CheckBoxButton chkSound;
		public CheckBoxButton chkGameTimer;
		public CheckBoxButton chkGhost;
		
		public BasicButton btnClose;

		private List<Fabric.GroupComponent> _musicGroups;
		private List<Fabric.GroupComponent> _soundGroups;

		public override void Init()
		{
			base.Init();

			btnLangEnglish.OnClickDelayed += OnClickEnglish;
			btnLangNorwegian.OnClickDelayed += OnClickNorwegian;
			btnLangSpanish.OnClickDelayed += OnClickSpanish;

			chkMusic.OnClickDelayed += OnClickMusic;
			chkSound.OnClickDelayed += OnClickSound;
			chkGameTimer.OnClickDelayed += OnClickGameTimer;
			chkGhost.OnClickDelayed += OnClickGhost;

			btnClose.OnClickDelayed += OnClickCloseHandler;
		}

		public void SetupAfterLoadComplete()
		{
			chkMusic.SetSelected(SaveManager.isSettingsPlayMusic,false);
			chkSound.SetSelected(SaveManager.isSettingsPlaySound,false);
			chkGameTimer.SetSelected(SaveManager.isSettingsGameTimer,false);
			chkGhost.SetSelected(SaveManager.isSettingsGhost,false);

			// The timer choice is applied here because otherwise it only changes on click.
			UIController.instance.ToggleGameUITimer(SaveManager.isSettingsGameTimer);

			_musicGroups = new List<Fabric.GroupComponent>();
			_soundGroups = new List<Fabric.GroupComponent>();
			
			// Only direct children of the FabricManager object are scanned, and children without a
			// GroupComponent are skipped.
			Transform tmpFabricParentTrans = Fabric.FabricManager.Instance.transform;
			int numChildren = tmpFabricParentTrans.childCount;
			
			for (int i = 0; i < numChildren; i++)
			{
				Transform tmpChild = tmpFabricParentTrans.GetChild(i);
				Fabric.GroupComponent tmpGrp = tmpChild.GetComponent<Fabric.GroupComponent>();
				
				if (tmpGrp != null)
				{
					// A group named "music" in any letter case counts as music, and every other
					// group counts as sound; each is muted when its checkbox is off.
					if (tmpChild.name.ToLower() == "music")
					{
						_musicGroups.Add(tmpGrp);
						tmpGrp.Mute = !chkMusic.isSelected;
					} 
					else
					{
						_soundGroups.Add(tmpGrp);
						tmpGrp.Mute = !chkSound.isSelected;
					}
				}
			}
			
			// If the current language is none of these three, no language button is selected.
			if (TextManager.currentLanguage == Languages.GBR)
			{
				btnLangEnglish.SetSelected(true, false);
			}
			else if (TextManager.currentLanguage == Languages.NOR)
			{
				btnLangNorwegian.SetSelected(true, false);
			}
			else if (TextManager.currentLanguage == Languages.ESP)
			{
				btnLangSpanish.SetSelected(true, false);
			}	
		}

		protected override void HideComplete()
		{
			// Settings reach disk only here, when the panel has finished hiding.
			SaveManager.Save(false);
			
			base.HideComplete();
		}

		private void OnClickEnglish(RadioButton btn)
		{
			TextManager.LoadNewLanguage(Languages.GBR);
		}
		
		private void OnClickNorwegian(RadioButton btn)
		{
			TextManager.LoadNewLanguage(Languages.NOR);
		}
		
		private void OnClickSpanish(RadioButton btn)
		{
			TextManager.LoadNewLanguage(Languages.ESP);
		}

		private void OnClickSound(CheckBoxButton btn)
		{
			// Every sound group follows the checkbox; the list stays null until
			// SetupAfterLoadComplete runs.
			int totalFabricComponenets = _soundGroups.Count;
			
			for (int i = 0; i < totalFabricComponenets; i++)
			{
				_soundGroups[i].Mute = !btn.isSelected;
			}
			
			SaveManager.isSettingsPlaySound = btn.isSelected;
		}
		
		private void OnClickMusic(CheckBoxButton btn)
		{
			int totalFabricComponenets = _musicGroups.Count;
			
			for (int i = 0; i < totalFabricComponenets; i++)
			{
				_musicGroups[i].Mute = !btn.isSelected;
			}
			
			SaveManager.isSettingsPlayMusic = btn.isSelected;
		}
		
		private void OnClickGameTimer(CheckBoxButton btn)
		{
			UIController.instance.ToggleGameUITimer(btn.isSelected);
			SaveManager.isSettingsGameTimer = btn.isSelected;
		}
		
		private void OnClickGhost(CheckBoxButton btn)
		{
			// The ghost's visibility is changed only if a GhostManager exists, but the saved
			// setting is updated either way.
			if (GhostManager.HasInstance)
				GhostManager.instance.ToggleGhostVisible(btn.isSelected);
				
			SaveManager.isSettingsGhost = btn.isSelected;
		}

		private void OnClickCloseHandler(BasicButton btn)
		{
			Hide(0);
		}
	}
}
