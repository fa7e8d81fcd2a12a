/*
 * Turns screen touches into left and right input messages. Each frame while input is accepted, a
 * Began touch becomes a key-down for the screen half it lands on, unless it hits UI, and Ended or
 * Canceled becomes a key-up. Each side remembers the finger that pressed it, so a finger that
 * slides across the centre still releases the side it pressed. Setting isAcceptingInput broadcasts
 * the new value.
 */
using UnityEngine;
using Egg.Messages;
using SollaVik;
using Egg.Utils;
using System.Collections.Generic;
#region Egg

namespace Egg.Player
{
    public class PlayerInputController : MonoSingleton<PlayerInputController>
    {
        /// <summary>
        /// Init sets this to true whatever the inspector holds.
        /// </summary>
        public bool isUsingTouchInput = false;
        public bool isTestingWithUnityRemote = false;
        public bool isLeftButtonLocked = false;
        public bool isRightButtonLocked = false;
        /// <summary>
        /// When true, every press and release is treated as the right side.
        /// </summary>
        public bool isBothSidesTriggeringRightButton = false;

        /// <summary>
        /// Computed once in Init, so a later screen size change does not move the split.
        /// </summary>
        private Vector2 _screenCenter;
        private bool _isAcceptingInput = true;

        //Cached Messages
        private CTriggerLeftInput _msgInputLeft = new CTriggerLeftInput();
        private CTriggerRightInput _msgInputRight = new CTriggerRightInput();
        private CToggleAcceptingInput _msgToggleInput = new CToggleAcceptingInput();

        /// <summary>
        /// -1 means no finger currently holds that side.
        /// </summary>
        private int _currentLeftPressFingerID = -1;
        private int _currentRightPressFingerID = -1;

        /// <summary>
        /// Reused by HasHitUI to avoid a new list per touch.
        /// </summary>
        private List<UnityEngine.EventSystems.RaycastResult> results = new List<UnityEngine.EventSystems.RaycastResult>();
        #region Properties
        public bool isAcceptingInput
        {
            get { return _isAcceptingInput; }
            // The message is sent on every assignment, even when the value is unchanged.
            set
            {
                _isAcceptingInput = value;
                _msgToggleInput.isAcceptingInput = value;
                Messenger.Dispatch(_msgToggleInput);
            }
        }




        #endregion

        #region SWITCHERS
        #endregion

        #region Initialisation
        public override void Init()
        {
            CalculateScreenCenter();

            isUsingTouchInput = true;
        }
        #endregion

        #region GETTERS

        #endregion

        #region SETTERS

        #endregion

        #region TRANSFORMS

        #endregion

        #region UPDATE

        void Update()
        {
            // While input is off, releases are skipped too, so a finger lifted during the pause
            // sends no key-up.
            if (!_isAcceptingInput) return;

            CheckTouchInput();
        }

        void CheckTouchInput()
        {
            for (int i = 0, length = Input.touches.Length; i < length; i++)
            {
                Touch touch = Input.touches[i];
                HandleTouch(touch.fingerId, touch.position, touch.phase);
            }
        }
        #endregion


        #region Event Handlers
        void HandleTouch(int fingerID, Vector2 position, TouchPhase phase)
        {
            // Only Began, Ended and Canceled are handled; a canceled touch is released like an
            // ended one. Moved and Stationary phases send nothing.
            if (phase == TouchPhase.Began)
            {
                if (HasHitUI(position)) return;
                OnPressDown(fingerID, position);
            }
            else if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
            {
                OnPressUp(fingerID, position);
            }
        }

        void OnPressDown(int fingerID, Vector3 position)
        {
            // On a 1080-wide screen the centre is 540, so a touch at x 300 presses left. A locked
            // side drops the press without recording the finger.
            var isLeftSide = position.x < _screenCenter.x;
            if (isBothSidesTriggeringRightButton) isLeftSide = false;

            Message msg = null;

            if (isLeftSide)
            {
                if (isLeftButtonLocked) return;

                _currentLeftPressFingerID = fingerID;
                msg = _msgInputLeft;
                _msgInputLeft.isKeyDown = true;
            }
            else
            {
                if (isRightButtonLocked) return;

                _currentRightPressFingerID = fingerID;
                msg = _msgInputRight;
                _msgInputRight.isKeyDown = true;
            }

            if (msg != null) Messenger.Dispatch(msg);
        }

        void OnPressUp(int fingerID, Vector3 position)
        {
            Message msg = null;

            // The side is chosen by release position, then the finger is matched against the
            // opposite side. For example, finger 2 pressed left and released on the right half
            // sends a left key-up. Any other finger releases the side it is on, even if it never
            // pressed there.
            var isLeftSide = position.x < _screenCenter.x;
            if (isBothSidesTriggeringRightButton) isLeftSide = false;

            if (isLeftSide)
            {
                // The lock of the release side is checked, so a release on a locked half is
                // dropped even for a finger that pressed the other side.
                if (isLeftButtonLocked) return;

                if (fingerID == _currentRightPressFingerID)
                {
                    msg = _msgInputRight;
                    _msgInputRight.isKeyDown = false;
                    _currentRightPressFingerID = -1;
                }
                else
                {
                    msg = _msgInputLeft;
                    _msgInputLeft.isKeyDown = false;
                    _currentLeftPressFingerID = -1;
                }
            }
            else
            {
                if (isRightButtonLocked) return;
                if (fingerID == _currentLeftPressFingerID)
                {
                    msg = _msgInputLeft;
                    _msgInputLeft.isKeyDown = false;
                    _currentLeftPressFingerID = -1;
                }
                else
                {
                    msg = _msgInputRight;
                    _msgInputRight.isKeyDown = false;
                    _currentRightPressFingerID = -1;
                }
            }

            if (msg != null) Messenger.Dispatch(msg);
        }
        #endregion

        #region Screen Utils
        void CalculateScreenCenter()
        {
            _screenCenter = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        }
        #endregion

        #region UTILS
        /// <summary>
        /// Reports whether the touch lands on a UI-layer object. As a side effect, a hit forgets
        /// both held fingers, so their later releases are matched by screen half alone.
        /// </summary>
        bool HasHitUI(Vector2 screenPosition)
        {
            // Without an EventSystem nothing counts as UI.
            if (UnityEngine.EventSystems.EventSystem.current == null) return false;

            var currentHit = false;

            UnityEngine.EventSystems.PointerEventData pointerData =
            new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);

            pointerData.position = screenPosition;

            results.Clear();

            UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointerData, results);

            for (int i = 0, length = results.Count; i < length; i++)
            {
                UnityEngine.EventSystems.RaycastResult result = results[i];

                if (LayerMaskUtils.Contains(LayerMaskUtils.uiMask, result.gameObject.layer))
                {
                    // UI objects with this tag let the touch through to the game.
                    if (!result.gameObject.CompareTag("UI/Ignore Clicks"))
                    {
                        _currentLeftPressFingerID = -1;
                        _currentRightPressFingerID = -1;

                        currentHit = true;
                        break;
                    }
                }
            }

            return currentHit;
        }
        #endregion

        #region INTERFACE
        #endregion
    }
}
#endregion
