/*
 * Holds whether the player is attached and invokes OnStatusChangedEvent with the new value only
 * when it changes.
 */
using Egg;
using UnityEngine;
using Egg.Characters.Player;


namespace Egg.World {
  public class PlayerAttachedChecker : MonoBehaviour {

    private bool _isPlayerAttached;
    public bool isPlayerAttached { get { return _isPlayerAttached; } }


    public BoolUnityEvent OnStatusChangedEvent;



    // -------------------------------------------------------------------------------
    // PUBLIC
    // -------------------------------------------------------------------------------
    // Called from sub objects
    public void TogglePlayerAttached(bool isAttached) {

      // Repeating the same value does nothing, so listeners see each transition once.
      if(isAttached == _isPlayerAttached) return;

      _isPlayerAttached = isAttached;

      OnStatusChangedEvent.Invoke(isAttached);

    }

  }
}
