/*
 * Drives a tutorial button graphic through three states (Turn, Jump, Pressed), each giving a Y
 * position for the top image, a bottom mask height that follows it, an arrow Z rotation and
 * colors. Init must run first: it caches the rect transforms and the original scale and position,
 * scales the object to zero, and applies the current state instantly through ResetState. SetState
 * tweens to a state with DOTween, while ResetState snaps to it. Show and Hide pop the scale in
 * unscaled time. In large mode the arrow sits at largePosition and largeScale until the first
 * pointer-down, then shrinks back after a delay.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Egg.UI.Panels.Tutorial {
	public class TutorialArrow : MonoBehaviour {
		public enum ButtonState {
			Turn,
			Jump,
			Pressed
		}

		/// <summary>
		/// Duration in seconds of every SetState tween.
		/// </summary>
		public float tweenTime = 0.5f;

    [Header("Turn state")]
    public float turnStatePos = 60;
    public Color turnStateTopColor;
    public Color turnStateBottomColor;
    public float turnStateArrowRotation; 

    [Header("Jump state")]
    public float jumpStatePos = 30;
		public Color jumpStateTopColor;
		public Color jumpStateBottomColor;
		public float jumpStateArrowRotation;

		[Header("Pressed state")]
		public float pressedStatePos;
		public Color pressedStateTopColor;
		public Color pressedStateBottomColor;
		public Image top;
		public Image bottom;
		public Image bottomMask;
		public Image arrow;

    [Header("Large data")]
    public Vector2 largePosition;
    public Vector3 largeScale;


    /// <summary>
    /// Starts as Turn, the first enum value, so Init lays out Turn unless the state was changed
    /// before.
    /// </summary>
    private ButtonState _state;
    private RectTransform _rectTrf;
    private bool _isShowing;
    /// <summary>
    /// True only while a large Show is waiting for its first pointer-down.
    /// </summary>
    private bool _isWaitingForFirstKeyPress;
    private Vector3 _orgScale;    
    private Vector2 _orgAnchoredPos;


    private RectTransform _topRect;
    private RectTransform _btmMaskRect;
    private RectTransform _arrowRect;
    /// <summary>
    /// Baselines from Init: a new top Y gives mask height = org height - (org Y - new Y), e.g.
    /// height 100, org Y 60, new Y 30 gives 70, so the mask shrinks by as much as the top moves
    /// down.
    /// </summary>
    private float _topOrgY;
    private float _btmMaskOrgHeight;
    /// <summary>
    /// Reused buffer: only y is rewritten, x keeps the width cached in Init.
    /// </summary>
    private Vector2 _btmMaskSize;
    




    // -------------------------------------------------------------------------------
    // PUBLIC
    // -------------------------------------------------------------------------------

    public ButtonState State
    {
      get { return _state; }
      // Goes through SetState, so setting the same state does nothing and a change is tweened.
      set { SetState(value); }
    }


    /// <summary>
    /// Call before showing for the stuff to be cached and a first initial state is processed.
    /// </summary>
    public void Init()
    {
      _rectTrf = GetComponent<RectTransform>();
      _orgScale = transform.localScale;
      _orgAnchoredPos = _rectTrf.anchoredPosition;

      // Hidden until Show scales it up.
      transform.localScale = Vector3.zero;

      _topRect = top.rectTransform;
      _btmMaskRect = bottomMask.rectTransform;
      _arrowRect = arrow.rectTransform;
      _topOrgY = _topRect.anchoredPosition.y;
      _btmMaskSize = _btmMaskRect.sizeDelta;
      _btmMaskOrgHeight = _btmMaskSize.y;

      // Snaps without tweens, since nothing is visible yet.
      ResetState(_state); // Do first visual state setup      
    }



    public void Show(float delay = 0, bool isLarge = false)
    {
      // A second Show while showing is ignored and does not restart the pop.
      if (_isShowing) return;
      _isShowing = true;

      _isWaitingForFirstKeyPress = isLarge;

      Vector3 scale = _orgScale;
      Vector2 pos = _orgAnchoredPos;
      if(isLarge)
      {
        scale = largeScale;
        pos = largePosition;
      }
      _rectTrf.anchoredPosition = pos;


      // Stops every tween on this transform without completing it, including a pending delayed
      // scale-down or a running Hide.
      transform.DOKill(false);
      // Shrinks to 80% in 0.1 s, then springs to full size over 0.8 s; the delay applies only to
      // the first step, and SetUpdate(true) uses unscaled time so it also runs while time scale is
      // 0.
      transform.DOScale(scale*0.8f, 0.1f).SetEase(Ease.InQuad).SetDelay(delay).SetUpdate(true).OnComplete(() =>
      {
        transform.DOScale(scale, 0.8f).SetEase(Ease.OutElastic).SetUpdate(true);
      });
    }


    public void Hide(float delay = 0)
    {
      if (!_isShowing) return;
      _isShowing = false;

      transform.DOKill(false);
      transform.DOScale(Vector3.zero, 0.4f).SetEase(Ease.InOutExpo).SetDelay(delay).SetUpdate(true);       
    }

    // First press of a button in FTE
    public void OnPointerDown()
    {
      // Turn goes to Jump and Jump to Pressed; a press while already Pressed changes nothing.
      if(_state == ButtonState.Turn)
        SetState(ButtonState.Jump);
      else if(_state == ButtonState.Jump)
        SetState(ButtonState.Pressed);

      // Perform some spec actions & change flag down below
      if (_isWaitingForFirstKeyPress)
      {
        _isWaitingForFirstKeyPress = false;
        // Only the first press after a large Show schedules the return to normal size.
        EnactScaleDown();          
      }
    }


    public void OnPointerUp()
    {
      // Release only leaves Pressed, returning to Jump.
      if (_state == ButtonState.Pressed)
        SetState(ButtonState.Jump);
    }


    /// <summary>
    /// Applies a state instantly and always, even when it equals the current one; tweens are killed
    /// first so none overwrites the snapped values afterwards.
    /// </summary>
    public void ResetState(ButtonState newState)
    {
      _topRect.DOKill(false);
      _btmMaskRect.DOKill(false);
      top.DOKill(false);
      bottom.DOKill(false);
      arrow.DOKill(false);

      // -1 marks no value: Pressed leaves the rotation at -1, so the arrow is not touched, and a
      // configured rotation of exactly -1 is skipped too.
      float newYPos = -1;
      float newZRot = -1;
      Color topColor = Color.white;
      Color bottomColor = Color.white;      
      if (newState == ButtonState.Turn)
      {
        newYPos = turnStatePos;
        newZRot = turnStateArrowRotation;
        topColor = turnStateTopColor;
        bottomColor = turnStateBottomColor;
      }
      else if (newState == ButtonState.Jump)
      {
        newYPos = jumpStatePos;
        newZRot = jumpStateArrowRotation;
        topColor = jumpStateTopColor;
        bottomColor = jumpStateBottomColor;
      }
      else if (newState == ButtonState.Pressed)
      {
        newYPos = pressedStatePos;       
        topColor = pressedStateTopColor;
        bottomColor = pressedStateBottomColor;     
      }


      // Update to new y pos of top element
      _topRect.anchoredPosition = new Vector2(_topRect.anchoredPosition.x, newYPos);


      // Reset size of bottom mask
      _btmMaskSize.y = _btmMaskOrgHeight - (_topOrgY - newYPos);
      _btmMaskRect.sizeDelta = _btmMaskSize;

      if (newZRot != -1)
      {
        _arrowRect.DOKill(false);
        _arrowRect.localEulerAngles = new Vector3(0, 0, newZRot);
      }


      top.color = topColor;      
      // The arrow always takes the bottom color.
      bottom.color = arrow.color = bottomColor;


      _state = newState;

    }


		public void SetState(ButtonState newState) {
			// Same state returns early, so running tweens are not restarted.
			if(newState == _state)
        return;

      float newYPos = -1;
      float newZRot = -1;
      Color topColor = Color.white;
      Color bottomColor = Color.white;      
      if (newState == ButtonState.Turn)
      {
        newYPos = turnStatePos;
        newZRot = turnStateArrowRotation;
        topColor = turnStateTopColor;
        bottomColor = turnStateBottomColor;
      }
      else if (newState == ButtonState.Jump)
      {
        newYPos = jumpStatePos;
        newZRot = jumpStateArrowRotation;
        topColor = jumpStateTopColor;
        bottomColor = jumpStateBottomColor;
      }
      else if (newState == ButtonState.Pressed)
      {
        newYPos = pressedStatePos;       
        topColor = pressedStateTopColor;
        bottomColor = pressedStateBottomColor;     
      }

      // Reached only for an enum value with no branch above; the state is stored without any
      // visual change.
      if(newYPos == -1)
      {
        D.Err("Setting a state '" + newState + "' that doesn't have an animation associated with it.");
        _state = newState;
        return;
      }

      
      // Old tweens are killed so a quick state change does not leave two tweens fighting over the
      // same property.
      _topRect.DOKill(false);      
      _btmMaskRect.DOKill(false);
      top.DOKill(false);
      bottom.DOKill(false);
      arrow.DOKill(false);      



      _btmMaskSize.y = _btmMaskOrgHeight - (_topOrgY - newYPos);

      // OutBack overshoots slightly before settling; these tweens use scaled time, unlike Show,
      // Hide and EnactScaleDown.
      _topRect.DOAnchorPosY(newYPos, tweenTime).SetEase(Ease.OutBack);
      _btmMaskRect.DOSizeDelta(_btmMaskSize, tweenTime).SetEase(Ease.OutBack);

      if (newZRot != -1)
      {
        _arrowRect.DOKill(false);
        _arrowRect.DOLocalRotate(new Vector3(0, 0, newZRot), tweenTime).SetEase(Ease.OutBack);
      }


      top.DOColor(topColor, tweenTime).SetEase(Ease.OutBack);
      bottom.DOColor(bottomColor, tweenTime).SetEase(Ease.OutBack);
      arrow.DOColor(bottomColor, tweenTime).SetEase(Ease.OutBack);


      _state = newState;      
    }




    
    /// <summary>
    /// After a 5 s delay, moves back to the original anchored position and scale over 0.8 s in
    /// unscaled time.
    /// </summary>
    private void EnactScaleDown()
    {              
      float dur = 0.8f;
      float del = 5;
      _rectTrf.DOAnchorPos(_orgAnchoredPos, dur).SetEase(Ease.InOutExpo).SetDelay(del).SetUpdate(true);
      transform.DOScale(_orgScale, dur).SetEase(Ease.OutElastic).SetDelay(del).SetUpdate(true);
    }




	}
}
