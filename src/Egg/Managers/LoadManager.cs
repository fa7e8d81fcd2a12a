/*
 * Drives the game's scene flow through additive scene loads: a one-time persistent load of the UI
 * and Audio scenes, then switching between the Main menu scene and a Game scene plus the current
 * level's scene. Each load goes through LoadSceneAdditive, which either shows the preloader panel
 * first and parks the scene name and callbacks in static fields until the panel has finished
 * showing, or loads straight away. Completion callbacks chain the next load, so starting a level
 * loads Game, unloads Main, then loads the level scene. Music, UI toggles and the NLevelLoaded
 * message are issued in LoadComplete once a level is in place.
 */
using SollaVik;
using SollaVik.Loading;
using System;
using System.Collections;
using System.Collections.Generic;
using Egg.Messages;
using Egg.Player;
using Egg.UI;
using Egg.UI.Panels;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Egg.Managers
{
    public static class LoadManager
	{
		private const string SCENE_MAIN		= "Main";
		private const string SCENE_UI 		= "UI";
		private const string SCENE_AUDIO 	= "Audio";
		private const string SCENE_GAME 	= "Game";

		/// <summary>
		/// Runtime object that carries the SceneLoader component; it is rebuilt on demand by Init
		/// after it is destroyed.
		/// </summary>
		private static GameObject 					_holder;
		private static SceneLoader					_sceneLoader;
		private static InputTutorialPanel			_tutorialPanel;

		/// <summary>
		/// Set only on the preloader path, so it holds the last scene loaded behind the preloader;
		/// LoadComplete compares it to Main.
		/// </summary>
		private static string						_currentSceneName;
		private static Action<string>				_currentCallback;
		private static Action						_currentOnStartCallback;
		private static Action						_loadCompleteCallback;
		private static LevelData					_currentLevel;
		private static AudioHooks					_audio;
	
		private static bool							_isPersistentLoaded 		= false;
		/// <summary>
		/// Starts true because the menu is the first screen; LoadGame and LoadGameFromLevel clear
		/// it and OnMainSceneLoaded sets it again.
		/// </summary>
		private static bool							_isMainMenuActive 			= true;
		private static bool							_isLoadingFromLevelScene 	= false;
		private static bool							_isSelectingNextLevel 		= false;

		/// <summary>
		/// Message instances are reused for every dispatch; _musicMsg has its track overwritten
		/// before each send.
		/// </summary>
		private static NLevelLoaded					_lvlLoadedMsg 				= new NLevelLoaded();
		private static CChangePukeType				_resetPukeMSg 				= new CChangePukeType { type = Puke.PukeType.Normal, jetpackDuration = 0.0f };
		private static ATriggerMusic				_musicMsg 					= new ATriggerMusic();

		public static LevelData currentLevel { get { return _currentLevel; } }
		public static bool isMainMenuActive { get { return _isMainMenuActive; } }

        #region Private Functions
        /// <summary>
        /// Does nothing while a holder exists; OnSceneLoaderDestroyed clears _holder so the next
        /// call builds a new holder and loader.
        /// </summary>
        private static void Init()
		{
			if (_holder != null)
				return;

			_holder = new GameObject();
			_holder.name = "Load Manager";
			_sceneLoader = _holder.AddComponent<SceneLoader>();
			_sceneLoader.OnDestroyed += OnSceneLoaderDestroyed;
		}

		private static void OnSceneLoaderDestroyed()
		{
			_holder = null;
		}

		/// <summary>
		/// Runs only once: later calls just invoke the callback immediately. The first call stores
		/// the callback and needs a MonoBehaviour to host the coroutine.
		/// </summary>
		public static void LoadPersistentScenes(MonoBehaviour source, Action loadCompleteCallback = null)
		{
			if (_isPersistentLoaded)
			{
				if (loadCompleteCallback != null)
					loadCompleteCallback();

				return;
			}

			_loadCompleteCallback = loadCompleteCallback;
			source.StartCoroutine(InitPersistentLoad());
		}
		#endregion

		#region Public Functions
		public static void LoadGame(LevelData level)
		{
			_isMainMenuActive = false;
			GameStateManager.SetState(GameStateManager.GameStates.Menu);
			_currentLevel = level;
			LoadSceneAdditive(SCENE_GAME, OnLoadGameComplete);
		}

		public static void LoadMain(bool isSelectingNextLevel = false)
		{
			// Clearing every listener here is why OnMainSceneLoaded has to register panel and
			// audio listeners again.
			Messenger.ResetAllListeners();
			_isSelectingNextLevel = isSelectingNextLevel;

			LoadSceneAdditive(SCENE_MAIN, OnMainSceneLoaded, true, OnMainSceneLoadStarted);
		}

		public static void LoadGameFromLevel()
		{
			_isMainMenuActive = false;
			_isLoadingFromLevelScene = true;

			// When the state is already Menu, loading is left to the normal flow and this only
			// waits for the game manager to report in.
			if (CheckForSceneInHierarchy(SCENE_GAME) || GameStateManager.currentState == GameStateManager.GameStates.Menu)
			{
				Messenger.AddListener<NGameManagerLoaded>(OnGameManagerLoadedComplete, null);		
				return;
			}

			GameStateManager.SetState(GameStateManager.GameStates.Level);
			// Picks up the level from whichever level scene is already open before Game is loaded
			// beside it.
			FindCurrentLevel();

			LoadSceneAdditive(SCENE_GAME, OnLoadGameFromLevelComplete, false);
		}

		public static void SaveCurrentlyLoadedLevel()
		{
			FindCurrentLevel();
			StartLevelMusic(_currentLevel);
		}

		public static void ReloadCurrentLevel()
		{
			Messenger.ResetAllListeners();

			LoadSceneAdditive(SCENE_GAME, OnReloadGameComplete, true, OnReloadLevelStart);
		}

		/// <summary>
		/// With a preloader, the scene, completion callback and start callback are stored in shared
		/// fields, so a second preloader load requested before the panel finishes showing replaces
		/// the first. Without one, the start callback runs at once and the load begins immediately.
		/// </summary>
		private static void LoadSceneAdditive(string sceneName, Action<string> onCompleteCallback = null, bool hasPreloader = true, Action onStartCallback = null)
		{	
			Init();
			
			if (hasPreloader)
			{
				_currentSceneName = sceneName;
				_currentCallback = onCompleteCallback;
				_currentOnStartCallback = onStartCallback;
				UIController.instance.Show<PreloaderPanel>(0.0f, ShowPreloaderComplete);
			}
			else
			{
				if (onStartCallback != null)
					onStartCallback();

				_sceneLoader.LoadAdditiveAsync(sceneName, onCompleteCallback);
			}
		}
		#endregion

		#region Coroutines
		private static IEnumerator InitPersistentLoad()
		{
			// Short delay before the persistent chain starts; the loaded flag is set only after
			// it.
			yield return new WaitForSeconds(0.15f);

			_isPersistentLoaded = true;
			LoadSceneAdditive(SCENE_UI, OnUISceneLoadComplete, false);
        }
		#endregion

		#region Callbacks
		private static void ShowPreloaderComplete()
		{
			if (_currentOnStartCallback != null)
			    _currentOnStartCallback();
				
			// The start callback may unload scenes; if the loader's object went with them, Init
			// creates a new one before the load.
			Init();
			_sceneLoader.LoadAdditiveAsync(_currentSceneName, _currentCallback);
		}

		private static void OnUISceneLoadComplete(string sceneName)
		{
			// Chain step: once UI has loaded and UI is unloaded, Audio is loaded, and its
			// completion finishes the persistent load.
			SceneManager.UnloadScene(SCENE_UI);
			LoadSceneAdditive(SCENE_AUDIO, OnAudioSceneLoadComplete, false);
		}

		private static void OnAudioSceneLoadComplete(string sceneName)
		{
			if (_loadCompleteCallback != null)
				_loadCompleteCallback();

			_tutorialPanel = UIController.instance.GetPanel<InputTutorialPanel>();
			
			_audio = new AudioHooks();
			StartMenuMusic();
			
			UIController.instance.GetPanel<SettingsPanel>().SetupAfterLoadComplete();

			// Only a start from a level scene finishes the level setup here; otherwise
			// LoadComplete runs after a level load.
			if (_isLoadingFromLevelScene)
			{
				_isLoadingFromLevelScene = false;
				LoadComplete();
			}
		}

		private static void OnLoadGameComplete(string sceneName)
		{
			// Game becomes the active scene before Main is unloaded; the level scene is then
			// loaded behind the preloader.
			SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
			SceneManager.UnloadScene(SCENE_MAIN);

			LoadSceneAdditive(_currentLevel.sceneID, OnLoadLevelComplete);
		}

		private static void OnLoadLevelComplete(string levelName)
		{
			UIController.instance.ToggleMenuUI(false);

			GameManager.instance.Initialise();
			UIController.instance.shaderVariants.WarmUp();

			LoadComplete();

			// Preloader fades out over 0.5 seconds after the level is initialised and announced.
			UIController.instance.Hide<PreloaderPanel>(0.5f, null);
		}

		private static void OnReloadLevelStart()
		{
			if (_tutorialPanel != null)	
				_tutorialPanel.Hide(0.0f, null);

			// Both Game and the level scene are unloaded before Game is loaded again, and the
			// level is reloaded from OnReloadGameComplete.
			SceneManager.UnloadScene(SCENE_GAME);
			SceneManager.UnloadScene(_currentLevel.sceneID);
		}

		private static void OnReloadGameComplete(string sceneName)
		{
			// Listeners were cleared in ReloadCurrentLevel, so audio hooks subscribe again here.
			_audio.InitListeners();

			SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
			SceneManager.UnloadScene(SCENE_MAIN);

			LoadSceneAdditive(_currentLevel.sceneID, OnLoadLevelComplete);
		}

		private static void StartMenuMusic()
		{
			_musicMsg.track = "Menu";
			Messenger.Dispatch(_musicMsg, null);
		}

		private static void StartLevelMusic(LevelData levelData)
		{
			_musicMsg.track = levelData.musicTrack;
			Messenger.Dispatch(_musicMsg, null);
		}

		private static void HidePreloaderCompleteAfterLevelLoadWithGame()
		{
			if (_currentLevel.index!= 0)
				PlayerInputController.instance.isAcceptingInput = true;
		}

        private static void OnMainSceneLoadStarted()
        {
			if (_tutorialPanel != null)	
				_tutorialPanel.Hide(0.0f, null);

			SceneManager.UnloadScene(SCENE_GAME);
			SceneManager.UnloadScene(_currentLevel.sceneID);
        }

        private static void OnMainSceneLoaded(string sceneName)
		{
			UIController.instance.InitPanelListeners();
			UIController.instance.ToggleGameUI(false);
			UIController.instance.ToggleMenuUI(true);
            			
			_audio.InitListeners();
			StartMenuMusic();
            
            _isMainMenuActive = true;
			MainController.instance.levelMenu.MainLoadComplete(_isSelectingNextLevel);
		}

		private static void OnLoadGameFromLevelComplete(string sceneName)
		{
			SceneManager.SetActiveScene(SceneManager.GetSceneByName(SCENE_GAME));
			GameManager.instance.Initialise();

			// Waits for the game manager's message before announcing the level as loaded.
			Messenger.AddListener<NGameManagerLoaded>(OnGameManagerLoadedComplete, null);
		}

		private static void OnGameManagerLoadedComplete(NGameManagerLoaded msg)
		{
			// Removed first so the handler reacts once per subscription.
			Messenger.RemoveListener<NGameManagerLoaded>(OnGameManagerLoadedComplete);

			Messenger.Dispatch(_lvlLoadedMsg, null);
		}
        #endregion

        #region Helpers
        private static bool CheckForSceneInHierarchy(string sceneName)
		{
		    return false;
		}

		/// <summary>
		/// Takes the first loaded scene whose path contains "/Levels/"; if none matches,
		/// _currentLevel keeps its previous value.
		/// </summary>
		private static void FindCurrentLevel()
		{
			int sceneCount = SceneManager.sceneCount; // Loaded scenes
			
			for (int i = 0; i < sceneCount; i++)
			{
				Scene scene = SceneManager.GetSceneAt(i);
				
				if (scene.path.Contains("/Levels/"))
				{
					LevelDataManager.GetLevelDataFromScene(scene.name, out _currentLevel);
					break;
				}
			}
		}

		private static void LoadComplete()
		{
            UIController.instance.ResetGameUI();
            // Game UI is shown only for a level load with a nonzero index; for example, a level
            // with index 0 gets no game UI and its tutorial panel hidden.
            UIController.instance.ToggleGameUI(_currentSceneName != SCENE_MAIN && _currentLevel.index != 0);

			if (_currentSceneName != SCENE_MAIN)
			{
				if (_currentLevel.index != 0)
				    _tutorialPanel.Show();
                else
				    _tutorialPanel.Hide(0.0f, null);
			}

			StartLevelMusic(_currentLevel);

			Messenger.Dispatch(_lvlLoadedMsg, null);
		}
		#endregion
	}
}
