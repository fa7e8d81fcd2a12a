/*
 * A singleton that owns every BasePanel below it: Init sets the language, indexes the panels,
 * subscribes to their show and hide events, and initialises GameUI and MenuUI. It tracks a current
 * panel, which is the last shown panel with isClosingOtherPanels, and a back stack of shown panels
 * that do not ignore the back button. Escape pops the top of the stack and calls Back on it. When
 * the stack is empty, Escape quits from the main menu and shows the pause panel elsewhere. The
 * remaining methods forward to GameUI timers and elements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using DG.Tweening;
using Egg.Managers;
using Egg.UI.Panels;
using SollaVik;
using UnityEngine.UI;

namespace Egg.UI {
  public class UIController : MonoSingleton<UIController> {
    public enum GameUIType {
      None,
      Coin,
      Egg1,
      Egg2,
      Egg3
    };

    public ShaderVariantCollection shaderVariants;

    /// <summary>
    /// Filled once by IndexPanels, inactive children included.
    /// </summary>
    private List<BasePanel> _panels;    
    private BasePanel _currentPanel;
    /// <summary>
    /// Ordered by showing; the last element is the panel Escape goes back from.
    /// </summary>
    private List<BasePanel> _panelStack;    
    private GameUI _gameUI;
    private MenuUI _menuUI;
    



    // -------------------------------------------------------------------------------
    // PROPERTIES
    // -------------------------------------------------------------------------------
    public BasePanel currentPanel { get { return _currentPanel; } }




    // -------------------------------------------------------------------------------
    // INIT
    // -------------------------------------------------------------------------------   
    public override void Init() {
      base.Init();

      // Language is set before any panel or UI Init runs.
      TextManager.Init(Languages.GBR); // Set language

      IndexPanels();
      _panelStack = new List<BasePanel>();

      // The true argument includes inactive children.
      _gameUI = GetComponentInChildren<GameUI>(true);
      _gameUI.Init();
      _menuUI = GetComponentInChildren<MenuUI>(true);
      _menuUI.Init();
    }


    void Update() {
			// Setting global float that can be used from shader to animate the editor background images.
			// We want this to run before the Back button handling in case that causes a scene change etc.
			Shader.SetGlobalFloat("_REALTIME", Time.unscaledTime);

      if (Input.GetKeyDown(KeyCode.Escape)) {
        // Handle back button action
        GoBack();
      }
    }


    private void GoBack() {      
      // Back is ignored while the preloader is the current panel.
      if(currentPanel is PreloaderPanel) {
        D.Log("Ignore all calls to back while preloading!!!!");
        return;
      }

      // Count is read before any pause panel is shown below, so the push from OnShowingPanel is
      // not popped in the same call.
      int count = _panelStack.Count;

      if (count == 0)
      {        
        if (LoadManager.isMainMenuActive)
        {
          D.Log("QUIT APPLICATION");
          Application.Quit();
        }

        else GetPanel<PauseGamePanel>().Show(); // Show pause when in a level
      }

      if(count > 0) {
        int lastPanelIndex = count - 1;
        BasePanel backPanel = _panelStack[lastPanelIndex];
        // Removed before Back runs, so if Back hides the panel, OnHidingPanel finds nothing left
        // to remove.
        _panelStack.RemoveAt(lastPanelIndex);
        backPanel.Back();
      }
    }



    // Get a specific panel by calling UIController.GetPanel<ExamplePanel>();
    public T GetPanel<T>() where T : BasePanel {
      // Matches the exact runtime type only, not subclasses, and returns the first match or null
      // when none matches.
      Type type = typeof(T);

      BasePanel result = null;
      int count = _panels.Count;
      for(int i = 0; i < count; i++) {
        BasePanel panel = _panels[i];
        if(type == panel.GetType()) {
          result = panel;
          break;
        }
      }

      return (T) Convert.ChangeType(result, typeof(T));
    }

    // Show a specific panel by calling UIController.Show<ExamplePanel>();
    public void Show<T>(float delay = 0, Action callbackShowComplete = null) {
      // Unlike GetPanel, shows every panel of that exact type; T is unconstrained, so a non-panel
      // type simply matches nothing.
      Type type = typeof(T);
      
      int count = _panels.Count;
      for(int i = 0; i < count; i++) {
        BasePanel panel = _panels[i];
        if(type == panel.GetType()) {
          panel.Show(delay, callbackShowComplete);
        }
      }
    }

    // Hide a specific panel by calling UIController.Hide<ExamplePanel>();
    public void Hide<T>(float delay = 0, Action callbackHideComplete = null) {
      Type type = typeof(T);

      int count = _panels.Count;
      for(int i = 0; i < count; i++) {
        BasePanel panel = _panels[i];
        if(type == panel.GetType()) {
          panel.Hide(delay, callbackHideComplete);
        }
      }
    }


    public void ToggleGameUI(bool isEnabled) {
      _gameUI.SetEnabled(isEnabled);
    }
    public void ShowGameUI(float delay = 0) {
      _gameUI.Show(delay);
    }


    public void ToggleGameUITimer(bool isEnabled) {
      _gameUI.gameTimer.gameObject.SetActive(isEnabled);
    }

    public void ResetGameUI() {
      // Re-runs GameUI.Init and resets the pause panel for a fresh level.
      _gameUI.Init();
      GetPanel<PauseGamePanel>().Reset();
    }

    public float GetCurrentGameTime() {
      return _gameUI.gameTimer.currentTime;
    }

    public void PauseGameTime() {
      _gameUI.gameTimer.Pause();
    }
    public void ResumeGameTime() {
      _gameUI.gameTimer.Play();
    }


    /// <summary>
    /// Starts the countdown with the given duration (30 by default) and then shows it.
    /// </summary>
    public void StartGameCountdownTimer(float duration=30) {
      _gameUI.gameCountdownTimer.Play(duration);
      _gameUI.gameCountdownTimer.Show();
    }
    public void PauseGameCountdownTimer() {
      _gameUI.gameCountdownTimer.Pause();
    }
    public void ResumeGameCountdownTimer() {
      _gameUI.gameCountdownTimer.Resume();
    }
    public void StopGameCountdownTimer() {
      _gameUI.gameCountdownTimer.Hide(0);
    }




		/// <summary>
		/// Returns the rect for a UI target, or null for None; Egg1 to Egg3 index goldenEggs 0 to
		/// 2, so three entries are required.
		/// </summary>
		public RectTransform GetGameUI(GameUIType type)
		{
			RectTransform result = null;

			switch (type) {
				default:
				case GameUIType.None:
					break;

				case GameUIType.Coin:
          result = _gameUI.coinCounterTransform;
					break;

				case GameUIType.Egg1:
          result = _gameUI.goldenEggs[0].rectTransform;
					break;

				case GameUIType.Egg2:
          result = _gameUI.goldenEggs[1].rectTransform;
					break;

				case GameUIType.Egg3:
          result = _gameUI.goldenEggs[2].rectTransform;
					break;
			}

			return result;
		}



    public void HidePauseButtonInGameUI() {
      _gameUI.btnPause.Hide();
    }
    public void ShowPauseButtonInGameUI() {
      _gameUI.btnPause.Show(0.3f);
    }




    public void ToggleMenuUI(bool isEnabled){
      _menuUI.gameObject.SetActive(isEnabled);
    }




    /// <summary>
    /// Called separately from Init; asks each indexed panel to register its listeners.
    /// </summary>
    public void InitPanelListeners() {
      int count = _panels.Count;
      for(int i = 0; i < count; i++) {
        BasePanel panel = _panels[i];
        panel.InitListeners();
      }
    }

    // Find panels and set them up
    private void IndexPanels() {
      // Handlers are attached before each panel's Init; the first panel marked isShowingAtStart
      // becomes current, and later ones only log a warning.
      _panels = new List<BasePanel>();
      
      BasePanel[] panelsArray = transform.GetComponentsInChildren<BasePanel>(true);
      int count = panelsArray.Length;
      for(int i = 0; i < count; i++) {
        BasePanel panel = panelsArray[i];
        _panels.Add(panel);

        panel.OnShowingPanel += OnShowingPanel;
        panel.OnHidingPanel += OnHidingPanel;
        panel.Init();

        if(panel.isShowingAtStart) {
          if(_currentPanel != null) {
            D.Warn("More than one panel is setup as default to show at start, current panel in UIController will be wrong! This one is not current panel: " + panel);
          } else {
            _currentPanel = panel;
          }
        }
      }
    }


    
    // Logic triggered when a panel starts being shown
    private void OnShowingPanel(BasePanel panel) {
      // The old current panel is hidden first, so its OnHidingPanel clears _currentPanel before
      // the new panel is assigned.
      if(panel.isClosingOtherPanels) {
        if(_currentPanel != null) {
          _currentPanel.Hide();
        }
      }

      if(panel.isClosingOtherPanels) {
        _currentPanel = panel;
      }

      if(!panel.isIgnoringBackButton) {
        _panelStack.Add(panel);
      }

      // Main menu touch input is off while a panel is shown; OnHidingPanel turns it back on.
      if (MainController.HasInstance) {        
        MainController.instance.ToggleMainMenuTouchController(false);
      }
    }

    // Logic triggered when a panel starts being hidden
    private void OnHidingPanel(BasePanel panel) {      
      // Only the current panel clears _currentPanel; hiding any other leaves it as is.
      if(_currentPanel == panel) {
        _currentPanel = null;
      }

      if(!panel.isIgnoringBackButton) {
        // Removes the first occurrence only.
        _panelStack.Remove(panel);
      }

			if (MainController.HasInstance) {
				MainController.instance.ToggleMainMenuTouchController(true);
			}
    }
  }
}
