/*
 * When a PlayerController enters the trigger, fires the "Jump" animator trigger if an animator is
 * set and dispatches a CTriggerTrampoline with the launch point's world position and jumpDistance.
 */
using UnityEngine;

using Egg.Characters;
using Egg.Characters.Player;

using Egg.Messages;





namespace Egg.World {
  [RequireComponent(typeof(BoxCollider2D))]
  public class Trampoline : MonoBehaviour {
    public Transform launchPosPoint;
    public Animator trampolineAnimator;
    public Vector2 jumpDistance;


    /// <summary>
    /// One message shared by all trampolines; its fields are overwritten before each dispatch.
    /// </summary>
    private static CTriggerTrampoline _msg = new CTriggerTrampoline();

    void OnTriggerEnter2D(Collider2D collider) {
      PlayerController player = collider.GetComponent<PlayerController>();
      if(player == null) return;
      if(trampolineAnimator != null) trampolineAnimator.SetTrigger("Jump");

      _msg.launchPos = launchPosPoint.position;
      _msg.jumpDistance = jumpDistance;
      SollaVik.Messenger.Dispatch(_msg);
    }
  }
}
