/*
 * When an object carrying a GripCollider enters this trigger, dispatches a CTriggerGrip holding
 * gripPosPoint's GameObject through the messenger.
 */
using Egg.Messages;
using UnityEngine;
using Egg.Characters;

namespace Egg.World {
  [RequireComponent(typeof(BoxCollider2D))]
  public class GripPoint : MonoBehaviour {

    public Transform gripPosPoint;

    /// <summary>
    /// One message shared by all grip points; its grip is overwritten before each dispatch.
    /// </summary>
    private static CTriggerGrip _msg = new CTriggerGrip();

    void OnTriggerEnter2D(Collider2D collider) {
      
      GripCollider otherGripCollider = collider.GetComponent<GripCollider>();
      if(otherGripCollider == null) return;

      _msg.grip = gripPosPoint.gameObject;

      SollaVik.Messenger.Dispatch(_msg);
    }
  }
}
