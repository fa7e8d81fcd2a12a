/*
 * Drives the level-select map. Init builds each level button from level data, links neighbouring
 * buttons with three-node splines, and places miniGilbert and the menu camera on the active level.
 * After loading, MainLoadComplete or the preloading-complete message can run the unlock sequence:
 * the camera pans to the unlock area, each button's unlock plays with staggered delays, the camera
 * pans back, and the next level may then be clicked. Clicking a level walks miniGilbert segment by
 * segment along the splines with chained DOTween tweens that share _animatingCurrentIndex and
 * _isAnimatingForward, and then opens the start panel. Every tween here targets this transform, so
 * OnDestroy can stop them together.
 */
using DG.Tweening;
using Egg.Managers;
using Egg.Messages;
using Egg.UI.Panels;
using Egg.UI.Panels.Level;
using SollaVik;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Egg.UI {

    public class LevelMenu : ExposedBehaviour {

        // Components
        public Transform miniGilbert;
        /// <summary>
        /// Found among miniGilbert's children, inactive ones included. Its sortingOrder is reset
        /// from a button's sortingLayerOffset wherever miniGilbert is placed or walks.
        /// </summary>
        private SpriteRenderer _miniGilbertSprite;

        // Animation
        private bool _isAnimatingForward = false;
        /// <summary>
        /// Index of the button whose splineToNext the current walk segment follows; it stays -1
        /// until a walk starts.
        /// </summary>
        private int _animatingCurrentIndex = -1;

        // Levels
        public List<LevelButton> levelButtons;
        /// <summary>
        /// Static, so it stays false for later Init calls and later menu loads in the same run;
        /// each button receives it in its Init.
        /// </summary>
        private static bool _isFirstLoad = true;
        /// <summary>
        /// Buttons whose level needs stars. ShowSecretButtons replays these when no level was newly
        /// unlocked.
        /// </summary>
        private List<LevelButton> _secretLevels = new List<LevelButton>();
        /// <summary>
        /// Buttons that report isNewlyUnlocked after Init. A non-empty list makes MainLoadComplete
        /// start the unlock sequence.
        /// </summary>
        private List<LevelButton> _unlockedLevels = new List<LevelButton>();
        private LevelButton _animatingBtnTarget;
        private LevelButton _currentLvlBtn;
        /// <summary>
        /// The button that was current before the latest direct click. OnClickLevel compares
        /// against it to choose the panel delay.
        /// </summary>
        private LevelButton _previousLvlBtn;
        public Animator hardcoreTextUnlock;
        public Transform secretUnlockCameraPos;

        // Secret Level unlock
        private bool _isTriggeringSecretLevels = false;
        /// <summary>
        /// Set by MainLoadComplete. When true, the camera pans back to the next level and that
        /// level is clicked once the unlock sequence ends.
        /// </summary>
        private bool _isSelectingNextLevel = false;

        // Messages
        private static AMiniGilbertJump _jumpMsg = new AMiniGilbertJump();

        #region Init

        /// <summary>
        /// Rebuilds every button from level data. isForced is passed through to each button and
        /// skips building the splines. Init takes off the click handlers of an earlier call (as
        /// UnlockAllLevels makes) before it subscribes them, so each runs once per click.
        /// </summary>
        public void Init(bool isForced = false) {
            _miniGilbertSprite = miniGilbert.GetComponentInChildren<SpriteRenderer>(true);

            // Findout if user has won the game - this affects how we pan the camera and initializing of the buttons
            SaveManager.SetCurrentActiveLevel(LevelDataManager.GetLevelData(0).levelID, false);
            // CheckUnlockNewLevel writes _isTriggeringSecretLevels through ref, and the loop hands
            // that value to every button, so this call must come first.
            SaveManager.CheckUnlockNewLevel(ref _isTriggeringSecretLevels);

            // Both lists are cleared so that a repeated Init, as from UnlockAllLevels, does not
            // add buttons twice.
            _secretLevels.Clear();
            _unlockedLevels.Clear();

            bool hasTriggeredHardcoreText = false;
            int count = LevelDataManager.GetLevelCount();
            // Only as many levels as there are buttons are used: 12 levels and 10 buttons give
            // count 10, and levels 11 and 12 get no button.
            count = count > levelButtons.Count ? levelButtons.Count : count;

            LevelData data;
            LevelButton btn;
            LevelButton nextBtn = null;
            for (int i = 0; i < count; i++) {
                data = LevelDataManager.GetLevelData(i);
                btn = levelButtons[i];

                if (btn == null) {
                    D.Warn("Trying to add data to a button that doesn't exist: " + i);
                    continue;
                } // END btn == null

                btn.Init(data, _isFirstLoad, _isTriggeringSecretLevels, isForced);
                btn.OnClickDirect -= OnClickDirectLevel;
                btn.OnClickDirect += OnClickDirectLevel;
                btn.OnClickDelayed -= OnClickLevel;
                btn.OnClickDelayed += OnClickLevel;

                // Set active level button
                if (btn.isActiveLevel) {
                    // Snaps miniGilbert and the camera to this button without animation. If
                    // several buttons report isActiveLevel, the last one wins.
                    SetCurrentActiveButton(btn, false);
                }

                // Add secret level data
                if (data.numRequiredStars > 0) {
                    _secretLevels.Add(btn);
                }
                
                // Store unlocked levels
                if (btn.isNewlyUnlocked) {
                    _unlockedLevels.Add(btn);
                }

                // Trigger the Hardcore text to be visible when loading
                if (data.requiredLevelToStart != null && data.requiredLevelToStart != string.Empty) {
                    JSONNode levelData = SaveManager.GetLevelData(data.levelID);
                    if (SaveManager.GetIsRequiredLevelComplete(levelData)) {
                        hasTriggeredHardcoreText = true;
                    }
                }

                #region Setup Spline To Next

                // The last counted button gets no spline because it has no neighbour.
                if (!isForced && i + 1 < count) {
                    nextBtn = levelButtons[i + 1];

                    Spline spline = btn.splineToNext;
                    const string splineNodeName = "Node ";
                    float heigth = btn.transform.position.y; // b1 pos
                    if (nextBtn.transform.position.y > heigth) {
                        heigth = nextBtn.transform.position.y;
                    } // END

                    // Make sure there is no difference between the b1 and b2 y values.
                    heigth += (0.7f) - btn.transform.position.y;

                    // Snapshot of example
                    // 001 -> 002(y axis bump) -> nextBtn
                    // b1 ---- b1 -------------- b2
                    // b1 ---- b1 ---- b2 ------ b2
                    // b1 ---- b1 --------------- b2
                    // b1 ---- b2 -------------- b2

                    // First node
                    GameObject node = spline.AddSplineNode();
                    // Parenting to the spline keeps the nodes with it; the position is then set in
                    // world space.
                    node.transform.parent = spline.transform;
                    node.name = splineNodeName + " 001";
                    node.transform.position = btn.transform.position;

                    // Second node
                    node = spline.AddSplineNode();
                    node.transform.parent = spline.transform;
                    node.name = splineNodeName + " 002";
                    // The middle node lies halfway along x and 0.7 above the higher button. With
                    // btn at (0,1) and next at (4,3), heigth is 3 + 0.7 - 1 = 2.7, so the node is
                    // at (2,3.7). Swap the heights and heigth is 0.7, which again gives (2,3.7).
                    node.transform.position = (btn.transform.position) +
                        ((nextBtn.transform.position.x - btn.transform.position.x) * 0.5f * Vector3.right) +
                        (heigth * Vector3.up);

                    // Third node
                    node = spline.AddSplineNode();
                    node.transform.parent = spline.transform;
                    node.name = splineNodeName + " 003";
                    node.transform.position = nextBtn.transform.position;

                    // Rebuilds the curve once all three nodes exist; the walk later reads its
                    // Length and positions.
                    spline.UpdateSpline();
                }

                #endregion // Spline Path
            }

            // Loop unused buttons and disable them. Somehow they
            // get enabled for some reason when dragging the scene
            int foundLevels = count;
            count = levelButtons.Count;
            for (int i = foundLevels; i < count; i++) {
                btn = levelButtons[i];
                if (btn != null) {
                    // Buttons past the level count are hidden, so the map only shows levels that
                    // have data.
                    btn.gameObject.SetActive(false);
                }
            }

            _isFirstLoad = false;

            // During the unlock sequence, ShowSecretButtons shows the text with the Show trigger
            // instead.
            if (!_isTriggeringSecretLevels && hasTriggeredHardcoreText) {
                this.hardcoreTextUnlock.SetTrigger("StartVisible");
            }

            // The listener removes itself in OnPreloadingComplete.
            Messenger.AddListener<NPreloadingComplete>(OnPreloadingComplete);
        }

        /// <summary>
        /// When the `MainLoadComplete` is called this means the menu is effectively exposed
        /// to the player, so we apply the `medal-stampering`, `walkcycle` and panning in an order.
        /// </summary>
        public void MainLoadComplete(bool isSelectingNextLevel) {
            int unlockedCount = _unlockedLevels.Count;
            _isSelectingNextLevel = isSelectingNextLevel;

            // The unlock sequence selects the next level itself when asked. So the direct
            // SelectNextLevel only runs when there is nothing to unlock, and its 1 second delay
            // takes the midpoint-camera path.
            if (_isTriggeringSecretLevels || unlockedCount > 0) {
                ShowSecretLevelsUnlock();
            }
            else if (_isSelectingNextLevel) {
                SelectNextLevel(1f);
            }
        }

        public void UnlockAllLevels() {
            Init(true);
        }

        #endregion // Init

        #region Secret Area

        private void ShowSecretLevelsUnlock(float delay = 0) {
            // Cleared first, so OnPreloadingComplete, which checks the same flag, cannot start the
            // sequence a second time.
            _isTriggeringSecretLevels = false;

            PanCameraToSecretArea(ShowSecretButtons, delay);
        }

        private void PanCameraToSecretArea(Action callback, float delay = 0) {
            // Touch input stays off through the whole sequence. It is turned back on only when
            // PanCameraTowardsPlayer finishes.
            MainController.instance.ToggleMainMenuTouchController(false);

            Camera cam = MainController.instance.menuCamera;
            cam.transform.DOKill();
            // The move starts 0.5 s after delay and lasts 1 s toward the clamped target. SetTarget
            // ties the tween to this transform so OnDestroy's DOKill stops it.
            cam.transform.DOMove(GetClampedCameraPosition(secretUnlockCameraPos.position), 1f).SetDelay(delay + 0.5f)
                .SetEase(Ease.InOutQuad).SetTarget(this.transform).OnComplete(() => {
                    callback();
                });
        }

        private void PanCameraTowardsPlayer(Action callback, float delay = 0) {
            // Defaults to miniGilbert. It switches to the next level's button only when a next
            // level exists and is activated in the save data.
            Vector3 posTarget = miniGilbert.position;

            // Check if new levels are activated and the camera should pan back to it.
            if (_isSelectingNextLevel) {
                int nextLevelIndex = GetNextLevelIndex();
                if (nextLevelIndex != -1) {
                    JSONNode data = SaveManager.GetLevelData(LevelDataManager.GetLevelData(nextLevelIndex).levelID, true);
                    if (SaveManager.GetIsActivated(data)) {
                        posTarget = levelButtons[nextLevelIndex].transform.position;
                    }
                }
            }

            Camera cam = MainController.instance.menuCamera;
            cam.transform.DOKill();
            cam.transform.DOMove(GetClampedCameraPosition(posTarget), 1f).SetDelay(delay + 0.5f)
                .SetEase(Ease.InOutQuad).SetTarget(this.transform).OnComplete(() => {
                    // The callback runs first, and then controls return and progress is saved. So
                    // an immediate next-level click from the callback happens before input is
                    // re-enabled.
                    callback();

                    // Restore controls
                    MainController.instance.ToggleMainMenuTouchController(true);

                    // Save current state
                    SaveManager.Save(false);
                });
        }

        private void ShowSecretButtons() {
            this.hardcoreTextUnlock.SetTrigger("Show");
            float delay = 0;
            float longestTimeDelay = 0;
            int unlockCount = _unlockedLevels.Count;
            bool isPlayingSound;

            // Unlock levels that are unlocked from this play session
            if (unlockCount > 0) {

                // Each unlock starts 0.2 s after the previous one, plus 1.5 s more when the
                // previous one played its sound. Three buttons where only the second plays give
                // starts of 0, 0.2 and 1.9, and longestTimeDelay 2.1.
                for (int i = 0; i < unlockCount; i++) {
                    isPlayingSound = _unlockedLevels[i].TryUnlock(delay);
                    delay += 0.2f + (isPlayingSound ? 1.5f : 0f);
                    longestTimeDelay += 0.2f + (isPlayingSound ? 1.5f : 0f);
                }

            } else {
                // Only previous secret levels
                unlockCount = _secretLevels.Count;

                // With no new unlock, every star-gated button replays TryUnlock with the same
                // staggering.
                for (int i = 0; i < unlockCount; i++) {
                    isPlayingSound = _secretLevels[i].TryUnlock(delay);
                    delay += 0.2f + (isPlayingSound ? 1.5f : 0f);
                    longestTimeDelay += 0.2f + (isPlayingSound ? 1.5f : 0f);
                }
            }


            // The extra 0.4 s, plus the pan's own 0.5 s, gives 2.1 + 0.9 = 3 s before the camera
            // moves back in the example above.
            longestTimeDelay += 0.4f;
            PanCameraTowardsPlayer(()=> {
                if (_isSelectingNextLevel) {
                    SelectNextLevel();
                }
            }, longestTimeDelay);
        }

        #endregion // Secrets

        #region Later-in-session unlock

        /// <summary>
        /// Parameterless overload used as the end-of-pan callback; its zero delay takes the
        /// immediate path.
        /// </summary>
        private void SelectNextLevel() {
            SelectNextLevel(0f);
        }

        private void SelectNextLevel(float delay) {
            int nextLevelIndex = GetNextLevelIndex();

            // Ask for review if the player has bene playing for a while
            if (nextLevelIndex > 9) {
                GameServerManager.AskForReview();
            }

            // Nothing happens when there is no next button or the next level is not activated.
            if (nextLevelIndex != -1) {
                JSONNode data = SaveManager.GetLevelData(LevelDataManager.GetLevelData(nextLevelIndex).levelID, true);
                if (SaveManager.GetIsActivated(data)) {
                    // A zero delay snaps the camera to the next button and clicks it now. Any
                    // other delay centres the camera between miniGilbert and that button and
                    // clicks it later from a coroutine.
                    if (delay == 0f) {
                        MainController.instance.menuCamera.transform.position = GetClampedCameraPosition(levelButtons[nextLevelIndex].transform.position);
                        levelButtons[nextLevelIndex].InvokeClick();
                    }
                    else {
                        Vector3 centerPos = Vector3.Lerp(miniGilbert.position, levelButtons[nextLevelIndex].transform.position, 0.5f);
                        MainController.instance.menuCamera.transform.position = GetClampedCameraPosition(centerPos);

                        // Check if Gilbert is currently on or has a new balloon - if not, we wait a bit for Gilbert to jump first
                        delay += levelButtons[Egg.Managers.LoadManager.currentLevel.index].hasNewBalloons ? 0.5f : 0f;
                        // Adds 0.5 s when the current level's button reports hasNewBalloons, so
                        // MainLoadComplete's 1 s becomes 1.5 s.
                        StartCoroutine(DelayedNextLevel(nextLevelIndex, delay));
                    }
                }
            }
        }

        private Vector3 GetClampedCameraPosition(Vector3 position) {
            // Every camera target in this class passes through here, which keeps the camera inside
            // the touch camera's boundaries.
            return MainController.instance.GetClampedPositionToBoundaries(position);
        }

        private int GetNextLevelIndex() {
            int count = LevelDataManager.GetLevelCount();
            int levelCount = count < levelButtons.Count ? count : levelButtons.Count;
            int index = LoadManager.currentLevel.index + 1;

            // With 12 levels, 10 buttons and current index 9, the next index 10 reaches the limit,
            // so -1 is returned.
            return index >= levelCount ? -1 : index;
        }

        private IEnumerator DelayedNextLevel(int index, float delay) {
            yield return new WaitForSeconds(delay);
            levelButtons[index].InvokeClick();
        }

        #endregion // Unlock Later

        #region Gilbert Animation Path

        /// <summary>
        /// When animating there are three cases: with no earlier button, miniGilbert and the camera
        /// snap; the same button jumps in place; a different button starts the walk. In every case
        /// the button is then recorded as current.
        /// </summary>
        private void SetCurrentActiveButton(LevelButton btn, bool isAnimating) {
            if (isAnimating) {
                if (_currentLvlBtn == null) {
                    D.Warn("Can't animate gilbert movement since there is no reference to the previous button.");
                    
                    miniGilbert.position = btn.transform.position;
                    miniGilbert.localScale = Vector3.one;
                    _miniGilbertSprite.sortingOrder = btn.sortingLayerOffset + 8;

                    MainController.instance.menuCamera.transform.position = GetClampedCameraPosition(btn.transform.position);
                }
                else if (_currentLvlBtn == btn) {
                    // Just position Gilbert on the current level that he's standing on the map.
                    miniGilbert.position = btn.transform.position;
                    miniGilbert.localScale = Vector3.one;
                    _miniGilbertSprite.sortingOrder = btn.sortingLayerOffset + 8;

                    JumpGilbertInPlace(btn);
                }
                else {
                    // Animate Gilbert to new level
                    SetupAnimatingGilbertPosition(_currentLvlBtn, btn);
                }
            }
            else {
                // Just position Gilbert on the current level that he's standing on the map.
                miniGilbert.position = btn.transform.position;
                miniGilbert.localScale = Vector3.one;
                _miniGilbertSprite.sortingOrder = btn.sortingLayerOffset + 8;

                MainController.instance.menuCamera.transform.position = GetClampedCameraPosition(btn.transform.position);
            }

            _currentLvlBtn = btn;
        }

        private void SetupAnimatingGilbertPosition(LevelButton btnStart, LevelButton btnTarget) {
            _isAnimatingForward = true;
            _animatingBtnTarget = btnTarget;
            // A forward walk begins on the start button's own spline.
            _animatingCurrentIndex = btnStart.index;

            miniGilbert.localScale = Vector3.one;
            _miniGilbertSprite.sortingOrder = btnStart.sortingLayerOffset + 8;
            if (btnStart.index > btnTarget.index) {
                // Hack for animating Gilbert the other way.
                _isAnimatingForward = false;
                // A backward walk starts on the spline of the button before the start and
                // traverses it in reverse, with miniGilbert mirrored on x. Start 5 and target 2
                // walk the splines of buttons 4, 3 and 2, each from its end to its start.
                _animatingCurrentIndex--;
                miniGilbert.localScale = new Vector3(-1f, 1f, 1f);
            }

            AnimGilbertPosition(levelButtons[_animatingCurrentIndex]);
        }

        private void AnimGilbertPosition(LevelButton btn) {
            _miniGilbertSprite.sortingOrder = btn.sortingLayerOffset + 8;

            // Set walk-cycle state
            if (_isAnimatingForward) {
                // Set forward walk cycle state of current position
                int newIndex = _animatingCurrentIndex + 1;
                if (_animatingCurrentIndex < levelButtons.Count) {
                    // Forward: the button at the far end of this segment gets the jump state.
                    levelButtons[newIndex].SetJumpState();
                }
            }
            else {
                // Set backwards walk cycle state on current position
                btn.SetJumpState();
            }

            // Dynamic percentage speed for the walking movement across the map
            float length = btn.splineToNext.Length;
            // Short segments walk slower per unit. A length of 2.5 or less gives walkPercent 1 and
            // 0.08 s per unit (2.5 takes 0.2 s). A length of 10 or more gives 0 and 0.04 s per
            // unit (10 takes 0.4 s). A length of 6.25 gives 0.5 and takes 0.375 s.
            float walkPercent = Mathf.Clamp01(1f - (length - 2.5f) / 7.5f);
            float duration = length * (0.04f + 0.04f * walkPercent);

            // Tweens a value from 0 to 1 with an InQuad ease and uses it as the fraction along the
            // segment's spline. Each completion chains the next segment.
            DOTween.To(() => { return 0; },
            (x) => {
                // callback
                AnimGilbertPositionUpdate(x, btn.splineToNext);
            }, 1f, duration).SetEase(Ease.InQuad).SetTarget(this.transform).OnComplete(AnimGilbertPositionComplete);
        }

        private void AnimGilbertPositionUpdate(float perc, Spline spline) {
            if (_isAnimatingForward) {
                miniGilbert.position = spline.GetPositionOnSpline(perc);
            }
            else {
                // Backward walks read the spline from end to start.
                miniGilbert.position = spline.GetPositionOnSpline(1f - perc);
            }
        }

        private void AnimGilbertPositionComplete() {
            // Signals a landing after every segment, not only at the target.
            Messenger.Dispatch(_jumpMsg);

            // Stop current walk-cycle state
            if (_isAnimatingForward) {
                // Forward: the segment's start button is reset.
                int itemIndex = _animatingCurrentIndex; // its incremented at the end
                if (itemIndex >= 0) {
                    levelButtons[itemIndex].ResetState();
                }

            }
            else {
                // Backward: the segment began at index + 1, so that button is reset unless it is
                // the target.
                int itemIndex = _animatingCurrentIndex + 1;
                if (itemIndex < levelButtons.Count && itemIndex != _animatingBtnTarget.index) {
                    levelButtons[itemIndex].ResetState();
                }
            }

            // Animate from current index
            _animatingCurrentIndex += (_isAnimatingForward ? 1 : -1);
            // The walk stops at either end of the list. Otherwise forward stops on reaching the
            // target index, and backward once the index drops below it. Forward from 2 to 4 walks
            // segments 2 and 3; backward from 5 to 2 stops when the index reaches 1.
            if (_animatingCurrentIndex < 0 || _animatingCurrentIndex >= levelButtons.Count) {
                SetActiveLevel(_animatingBtnTarget);
            }
            else {
                if (_isAnimatingForward) {
                    if (_animatingCurrentIndex >= _animatingBtnTarget.index) {
                        SetActiveLevel(_animatingBtnTarget);
                        return;
                    }

                }
                else if (_animatingCurrentIndex < _animatingBtnTarget.index) {
                    SetActiveLevel(_animatingBtnTarget);
                    return;
                }

                AnimGilbertPosition(levelButtons[_animatingCurrentIndex]);
            }
        }

        /// <summary>
        /// This method is called when a level is "re-activated",
        /// meaning you did't complete the level the last time, and therefore
        /// return to the same location to do your last balloon again.
        /// </summary>
        private void JumpGilbertInPlace(LevelButton btn) {
            // After 0.1 s, punches miniGilbert upward for 0.2 s. The level becomes active as the
            // punch starts, and the jump message goes out when it ends.
            miniGilbert.DOPunchPosition(Vector3.up, 0.2f, 10).SetDelay(0.1f)
                .SetTarget(this.transform).OnStart(() => {
                    SetActiveLevel(btn, true);

                }).OnComplete(() => {
                    Messenger.Dispatch(_jumpMsg);
                });
        }

        /// <summary>
        /// Sets the current level/balloon that the player can play,
        /// Also sets the interaction state of this level/balloon. 
        /// </summary>
        private void SetActiveLevel(LevelButton target, bool isForcingActive = false) {
            // Undoes the mirroring left by a backward walk.
            miniGilbert.localScale = Vector3.one;
            _miniGilbertSprite.sortingOrder = target.sortingLayerOffset + 8;
            
            int count = levelButtons.Count;
            for (int i = 0; i < count; i++) {
                LevelButton btn = levelButtons[i];
                if (btn == null) continue;

                bool isTarget = (btn == target);
                // Only the target can be forced always-active, as JumpGilbertInPlace requests;
                // every other non-null button is switched off.
                bool isAlwaysActive = isTarget ? isForcingActive : false;
                btn.ToggleActiveLevel(btn == target, isAlwaysActive);
            }
        }

        #endregion

        private void OnDestroy() {
            // Every tween here targets this transform, so walks, pans and jumps are stopped
            // together with their callbacks.
            this.transform.DOKill(false);
            Messenger.RemoveListener<NPreloadingComplete>(OnPreloadingComplete);
        }

        private void OnClickDirectLevel(Buttons.BasicButton btn) {
            LevelButton lvlBtn = btn.GetComponent<LevelButton>();
            SaveManager.SetCurrentActiveLevel(lvlBtn.levelID);
            // Saved before SetCurrentActiveButton replaces _currentLvlBtn, so OnClickLevel can
            // tell whether the clicked button differs.
            _previousLvlBtn = _currentLvlBtn;

            // Disable all hover animations and disable current level.
            int count = levelButtons.Count;
            for (int i = 0; i < count; i++) {
                LevelButton curBtn = levelButtons[i];
                if (curBtn == null) continue;

                // Every button is disabled until the start panel hides. A locked button is
                // disabled too, but miniGilbert does not move to it.
                curBtn.SetEnabled(false);
                if (curBtn == lvlBtn && !curBtn.isLocked) {
                    SetCurrentActiveButton(lvlBtn, true);
                }
            }
        }

        private void OnClickLevel(Buttons.BasicButton btn) {
            LevelButton lvlBtn = btn.GetComponent<LevelButton>();

            if (lvlBtn.isLocked) {
                // Locked levels open no panel, so the buttons are re-enabled straight away.
                OnStartLevelPanelHide(null);
            } else {
                // Waits 0.8 s when the clicked button is not the one that was current before the
                // click, and 0 when the same button is clicked again.
                float delay = _previousLvlBtn != lvlBtn ? 0.8f : 0f;
                StartLevelPanel panel = UIController.instance.GetPanel<StartLevelPanel>();
                panel.SetData(lvlBtn.levelData);
                panel.OnHidingPanel += OnStartLevelPanelHide;
                panel.Show(delay);
            }
        }

        private void OnStartLevelPanelHide(BasePanel panel) {
            // Enable all buttons again
            int count = levelButtons.Count;
            for (int i = 0; i < count; i++) {
                LevelButton curBtn = levelButtons[i];
                if (curBtn == null) continue;

                curBtn.SetEnabled(true);
            }
        }

        private void OnClickInfoHandler(Buttons.BasicButton btn) {
            UIController.instance.Show<InfoPanel>();
        }

        private void OnPreloadingComplete(NPreloadingComplete msg) {
            // Unsubscribes first, so later dispatches of the message do nothing here.
            Messenger.RemoveListener<NPreloadingComplete>(OnPreloadingComplete);

            // Play animations on level buttons
            int count = LevelDataManager.GetLevelCount();
            count = count > levelButtons.Count ? levelButtons.Count : count;

            LevelButton btn;
            for (int i = 0; i < count; i++) {
                btn = levelButtons[i];
                if (btn == null) continue;

                btn.PlayAnimations();
            }

            // This is still true only if MainLoadComplete has not already started the sequence,
            // because ShowSecretLevelsUnlock clears it.
            if (_isTriggeringSecretLevels) {
                ShowSecretLevelsUnlock(0.2f);
            }
        }
    }
}
