/*
 * Runs the main menu scene as a singleton. Init hooks the menu camera's drag events, indexes the
 * child panels, initializes the level menu, and then takes one of two paths. On the first start
 * outside a level or game state, it shows the logo panel, starts services and loads the persistent
 * scenes. It then either hides the logo with PreloadingComplete as the callback or, for a player
 * who has not played the first level, loads level 0. Otherwise it hides the preloader panel with
 * the same callback. Panel show and hide events keep currentPanel on the panel last shown, until
 * that panel hides.
 */
using DG.Tweening;
using Egg.Managers;
using Egg.Messages;
using Egg.UI.Panels;
using Egg.UI.Panels.Level;
using SollaVik;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Egg.UI {
    public class MainController : MonoSingleton<MainController> {
        public LevelMenu levelMenu;
        public Camera menuCamera;
        public float logoShowDuration = 0.5f;

        // Touch Input
        BitBenderGames.TouchInputController _touchController;
        /// <summary>
        /// Used only to clamp camera targets to its boundaries.
        /// </summary>
        BitBenderGames.MobileTouchCamera _mobileTouch;

        // Panel Logic
        private List<BasePanel> _panels;
        private BasePanel _currentPanel;
        public BasePanel currentPanel { get { return _currentPanel; } }

        private float _loadStartTime;
        /// <summary>
        /// Static, so the logo, service start-up and persistent-scene load happen only for the
        /// first qualifying Init in a run; both branches clear it.
        /// </summary>
        private static bool _isFirstStart = true;

        // Load level
        private string _currentLevelToLoad;

        // Command
        private Egg.Messages.NPreloadingComplete _preloadCompleteMsg = new Egg.Messages.NPreloadingComplete();

        // Messages
        private NMenuDragToggle _dragMsg = new NMenuDragToggle();

        public override void Init() {
            
            // set up camera tossin magic
            _touchController = menuCamera.GetComponent<BitBenderGames.TouchInputController>();
            // Drag start and stop are turned into NMenuDragToggle messages.
            _touchController.OnDragStart += OnDragStart;
            _touchController.OnDragStop += OnDragStop;

            _mobileTouch = menuCamera.GetComponent<BitBenderGames.MobileTouchCamera>();

            // Must run before levelMenu.Init and any GetPanel call, because _panels is null until
            // then.
            IndexPanels();

            if(levelMenu != null) {
                levelMenu.Init(false);
            }

            // A run that starts directly in a level or game state skips the logo and services and
            // takes the else branch.
            if (_isFirstStart && GameStateManager.currentState != GameStateManager.GameStates.Level && GameStateManager.currentState != GameStateManager.GameStates.Game) {
                GameStateManager.SetState(GameStateManager.GameStates.Menu);

                GetPanel<Panels.SollaVikLogoPanel>().ForceShow();

                // Init singletons
                Egg.Managers.QualityManager.Init();
                Egg.Managers.GameServerManager.Init();
                PukeBucketManager.Init();
                
                // NOTE: In order to disable the locking of the screen when the user doesn't do anything for a while, usually 30 sec.
                // https://docs.unity3d.com/ScriptReference/Screen-sleepTimeout.html
                Screen.sleepTimeout = SleepTimeout.NeverSleep;

                // Warm up push services
                SA.Pattern.Singleton<GoogleCloudMessageService>.Instance.InitOneSignalNotifications();
                Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
                GoogleAnalytics.Client.StartTracking();
                SA.Pattern.Singleton<GoogleCloudMessageService>.Instance.Init();

                // Init the custom level creator stuff
                Egg.Manager.GhostFileManager.Init();
                _isFirstStart = false;

                // Start time used in OnLoadPersistenComplete's minimum-delay calculation.
                _loadStartTime = Time.time;
                GameServerManager.isPreloadingGame = true;
                Handheld.StartActivityIndicator();
                
                StartCoroutine(StartLoad());
            } else {
                _isFirstStart = false;
                UIController.instance.GetPanel<PreloaderPanel>().Hide(0, PreloadingComplete);
            }
        }

        private void OnLoadPersistenComplete() {
            GameServerManager.isPreloadingGame = false;
            Handheld.StopActivityIndicator();

            // Delay a few frames so at least half a second passes since the loading started
            float loadDuration = Time.time - _loadStartTime;
            // With logoShowDuration 0.5, a 0.1 s load gives a 0.4 s delay, and a 2 s load gives
            // max(0.2, -1.5) = 0.2 s, so the delay is never below 0.2 s.
            float delay = Mathf.Max(0.2f, logoShowDuration - loadDuration);

            // Force Play First Level at the start of the game!
            if (SaveManager.hasPlayedFirstLevel) {
                UIController.instance.ToggleMenuUI(true);
                GetPanel<Panels.SollaVikLogoPanel>().Hide(delay, PreloadingComplete);
            } else {
                StartCoroutine(LoadFirstLevel(delay));
            }
        }

        private IEnumerator LoadFirstLevel(float delay) {
            yield return new WaitForSeconds(delay);

            LoadManager.LoadGame(LevelDataManager.GetLevelData(0));
        }

        private IEnumerator StartLoad() {
            // Delay a few frames so at least half a second passes since the loading started
            yield return new WaitForSeconds(0.1f);
            Handheld.StartActivityIndicator();
            // OnLoadPersistenComplete runs once the persistent scenes are loaded.
            Egg.Managers.LoadManager.LoadPersistentScenes(this, OnLoadPersistenComplete);
        }
        
        private void PreloadingComplete() {
            // LevelMenu's OnPreloadingComplete listens for this message to play button animations
            // and, if one is pending, the unlock sequence.
            Messenger.Dispatch(_preloadCompleteMsg);
        }

        #region Abstract Panel

        /// <summary>
        /// Matches the exact runtime type, so a subclass of T is not found. The first match wins,
        /// and null comes back when nothing matches.
        /// </summary>
        public T GetPanel<T>() where T : BasePanel {
            Type type = typeof(T);

            BasePanel panel = null;

            var panels = _panels;
            int count = panels.Count;
            for (int i = 0; i < count; i++) {
                if (type == panels[i].GetType()) {
                    panel = panels[i];
                    break;
                }
            }

            return (T)Convert.ChangeType(panel, typeof(T));
        }

        /// <summary>
        /// Shows every panel of exactly type T and hides all the others, all with the same delay.
        /// </summary>
        public void Show<T>(float delay = 0) {
            Type type = typeof(T);

            var panels = _panels;
            int count = panels.Count;
            BasePanel panel;
            for (int i = 0; i < count; i++) {
                panel = panels[i];
                if (type == panel.GetType()) {
                    panel.Show(delay);
                } else {
                    panel.Hide(delay);
                }
            }
        }

        public void Hide<T>(float delay = 0) {
            Type type = typeof(T);

            var panels = _panels;
            int count = panels.Count;
            BasePanel panel;
            for (int i = 0; i < count; i++) {
                panel = panels[i];
                if (type == panel.GetType()) {
                    panel.Hide(delay);
                }
            }
        }
        #endregion

        public void ToggleMainMenuTouchController(bool isEnabled) {
            // LevelMenu turns this off for the length of its camera pans.
            _touchController.enabled = isEnabled;
        }

        public Vector3 GetClampedPositionToBoundaries(Vector3 position) {
            return _mobileTouch.GetClampToBoundaries(position);
        }

        #region Events

        private void IndexPanels() {
            _panels = new List<BasePanel>();
            // Passing true includes inactive panels, so hidden panels are indexed and initialized
            // too.
            var panels = transform.GetComponentsInChildren<BasePanel>(true);

            int count = panels.Length;
            for (int i = 0; i < count; i++) {
                BasePanel panel = panels[i];

                _panels.Add(panel);
                panel.OnShowingPanel += OnShowingPanel;
                panel.OnHidingPanel += OnHidingPanel;
                panel.Init();

                // The first panel flagged isShowingAtStart becomes current; later flagged panels
                // only log a warning.
                if (panel.isShowingAtStart) {
                    if (_currentPanel != null) {
                        D.Warn("More than one panel is setup as default to show at start, current panel in MainController will be wrong! This one is not current panel: " + panel);
                    } else {
                        _currentPanel = panel;
                    }
                }
            }
        }
        #endregion

        private void OnShowingPanel(BasePanel panel) {
            if (_currentPanel != null) {
                // The panel that was current is hidden before the newly shown one replaces it.
                _currentPanel.Hide();
            }
            _currentPanel = panel;
        }

        private void OnHidingPanel(BasePanel panel) {
            // Hiding a panel that is not current leaves currentPanel unchanged.
            if (_currentPanel == panel) {
                _currentPanel = null;
            }
        }

        private void OnDragStart(Vector3 pos, bool isLongTap) {
            // One message object is reused, and only isDragging changes between dispatches.
            _dragMsg.isDragging = true;

            Messenger.Dispatch(_dragMsg);
        }

        private void OnDragStop(Vector3 dragStopPos, Vector3 dragFinalMomentum) {
            _dragMsg.isDragging = false;

            Messenger.Dispatch(_dragMsg);
        }
    }
}
