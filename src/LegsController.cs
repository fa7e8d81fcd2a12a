/*
 * Tracks whether a platform's legs are standing and keeps the legs animator in step, playing Land
 * for standing and Jump otherwise. SetState acts only on a real change, then dispatches one shared
 * APlatformLegsUpdated message carrying this transform and the new state; the initial animation in
 * Start sends no message.
 */
using Egg.Messages;
using UnityEngine;

public class LegsController : MonoBehaviour
{
    public  Animator     legsAnimator;
    public  bool         isStanding = true;

    private static APlatformLegsUpdated _msg = new APlatformLegsUpdated();

    void Start()
    {
        legsAnimator.SetTrigger(isStanding ? "Land" : "Jump"); 
    }


    public void SwitchState()
    {
        SetState(!isStanding);
    }


    public void SetState(bool state)
    {
        if (state == isStanding) return;

        isStanding = state;
        legsAnimator.SetTrigger(isStanding ? "Land" : "Jump");

        _msg.target = transform;
        _msg.standing = isStanding;
        SollaVik.Messenger.Dispatch(_msg);
    }
}
