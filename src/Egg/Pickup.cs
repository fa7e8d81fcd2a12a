using UnityEngine;
using System;
using System.Collections.Generic;

namespace Egg
{
/// <summary>
/// Pickup object for the level. Registers itself and dispatches an event when entered
/// </summary>
[RequireComponent(typeof(Collider2D))]
public class Pickup : Entity
{
    protected Animation _anim;
    private List<BodypartLauncher> _parts;
    protected bool _isFirstPieceAnimComplete;

    protected static Egg.Messages.NRegisterCompletionistElement _registerMsg = new Egg.Messages.NRegisterCompletionistElement();
    private static Egg.Messages.NCoinPiecePickup _pickupMsg = new Egg.Messages.NCoinPiecePickup();
    private static Egg.Messages.ACoinPickup _pickupAudioMsg = new Egg.Messages.ACoinPickup();
    private static Egg.Messages.NCoinRemove _removeMsg = new Egg.Messages.NCoinRemove();

    private bool _isPickedUp;
    public bool isPickedUp { get { return _isPickedUp; } } 

    /// <summary>
    /// Unity Event. Caches the animation and body part components.
    /// Also Registers itself to the game. Then enables.
    /// </summary>
    protected virtual void Start()
    {
        _anim = GetComponent<Animation>();
        _parts = new List<BodypartLauncher>();
        GetComponentsInChildren(true,_parts);
        RegisterElement();
        Enable();
    }

    public override void Respawn()
    {
        // Only a collected pickup needs resetting.
        if(_isPickedUp == false) return;
        base.Respawn();
        // This is called before the flags are cleared, because DispatchRemove checks
        // _isFirstPieceAnimComplete.
        DispatchRemove();
        _isPickedUp = false;
        _isFirstPieceAnimComplete = false;
    }

    public void PickupAnimationComplete()
    {
        DispatchPickup();
        _isFirstPieceAnimComplete = true;
    }

    /// <summary>
    /// Enable this instance. Sets up the spin transform for either side, Random's
    /// the normalized time to make sure that they're not all in time.
    /// Sets each part's gameobject to active.
    /// </summary>
    protected override void Enable()
    {
        base.Enable();
        // A random flip and tilt make pickups look different from each other.
        if(UnityEngine.Random.value > 0.5f)
        {
            transform.localScale = new Vector3(transform.localScale.x * -1f,transform.localScale.y,transform.localScale.z);
        }

        transform.rotation = Quaternion.Euler(0f,0f,UnityEngine.Random.Range(-30,30));
        
        // SuperSecretPickup skips the random animation offset.
        if(this is SuperSecretPickup == false)
            _anim[_anim.clip.name].normalizedTime = UnityEngine.Random.Range(0f,1f);
        
        int partsLength = _parts.Count;
        for(int i = 0; i < partsLength; i++)
        {
            _parts[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Dispatchs the pickup message.
    /// </summary>
    protected virtual void DispatchPickup()
    {
        // The flag is false on the first call after a pickup, since the animation event sets it
        // only after dispatching.
        _pickupMsg.isFirstPiece = !_isFirstPieceAnimComplete;
        SollaVik.Messenger.Dispatch(_pickupMsg);
    }

    protected virtual void DispatchAudioPickup()
    {
        _pickupAudioMsg.target = transform;
        SollaVik.Messenger.Dispatch(_pickupAudioMsg);
    }
    
    protected virtual void DispatchRemove()
    {
        if(_isFirstPieceAnimComplete == false) return;
        SollaVik.Messenger.Dispatch(_removeMsg);
    }
    
    /// <summary>
    /// Registers the pickup elements.
    /// </summary>
    protected virtual void RegisterElement()
    {
        _registerMsg.type = Managers.CompletionistTypes.Coin;
        SollaVik.Messenger.Dispatch(_registerMsg);
    }

    /// <summary>
    /// Checks when the trigger is entered.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D coll)
    {
        if(_isPickedUp) return;
        if(coll.gameObject.CompareTag("Player") == false)
            return;
        DispatchAudioPickup();
        _isPickedUp = true;
        // This is reset so the next piece animation counts as the first piece again.
        _isFirstPieceAnimComplete = false;
        Kill();

        // SuperSecretPickup sends its pickup message right away instead of waiting for the
        // animation event.
        if(this is SuperSecretPickup) DispatchPickup();
        
    }

}//End of class Pickup
}//End of namespace Egg
