/*
 * Runs a timed shield around the player, switched on and off by CSetShieldState messages.
 * Activating it turns off the player's bullet-storm body collider, attaches the shield to the
 * player's animator the first time, starts the UI countdown and listens for its completion, which
 * deactivates the shield. LateUpdate switches the animator to blinking for the last blinkTime
 * seconds, and a respawn message resets the animator, collider and countdown.
 */
using Egg;
using Egg.Characters.Player;
using Egg.Managers;
using Egg.Messages;
using Egg.UI;
using UnityEngine;

public class RainbowShield : ExposedBehaviour
{
    Animator _animator;
    Collider2D _collider;
    public float ActivatedTime = 5;
    public float blinkTime = 2;

    public Vector2 positionOffsett;

    private bool active;
    private bool blinking;
    private float startTime;

    /// <summary>
    /// Set once the shield has been parented, so later activations leave it where it already is.
    /// </summary>
    private bool parrented;

    void Start()
    {
        _animator = GetComponent<Animator>();
        _collider = GetComponent<Collider2D>();

        _collider.enabled = false;
        SollaVik.Messenger.AddListener<CSetShieldState>(OnActivateShield);
        SollaVik.Messenger.AddListener<CRestoreStartPositions>(OnRespawn);
    }

    void OnRespawn(CRestoreStartPositions msg)
    {
        // Rebind returns the animator to its default state before the Reset trigger plays.
        _animator.Rebind();
        _animator.SetTrigger("Reset");
        _animator.SetBool("Blinking", false);

        _collider.enabled = false;
        blinking = false;

        // The countdown and its listener exist only while the shield is active, so they are undone
        // only then.
        if (active)
        {
            UIController.instance.StopGameCountdownTimer();
            PlayerController.instance.bulletStormBodyCollider.gameObject.SetActive(true);
            SollaVik.Messenger.RemoveListener<NCountdownTimerComplete>(OnCountDownComplete);
        }
        active = false;
    }

    void OnActivateShield(CSetShieldState msg)
    {
        if (msg.state)
        {
            ActivateShield();
        }
        else
        {
            DeactivateShield();
        }
    }

    [Button(ButtonAttribute.Mode.PlayOnly)]
    void ActivateShield()
    {
        if (PlayerController.instance != null)
        {
            PlayerController.instance.bulletStormBodyCollider.gameObject.SetActive(false);
            if (!parrented)
            {
                parrented = true;

                transform.SetParent(PlayerController.instance.animator.transform);
                // The offset is expressed in the animator transform's space, including its
                // rotation and scale.
                transform.position = PlayerController.instance.transform.position +
                                     PlayerController.instance.animator.transform.TransformVector(positionOffsett);
                transform.localRotation = Quaternion.identity;
            }
        }
        UIController.instance.StartGameCountdownTimer(ActivatedTime);
        SollaVik.Messenger.AddListener<NCountdownTimerComplete>(OnCountDownComplete);
        _animator.SetTrigger("Activate");
        _animator.SetBool("Blinking", false);
        _collider.enabled = true;
        active = true;
        // LateUpdate measures the blink point against startTime.
        startTime = Time.time;
    }

    [Button(ButtonAttribute.Mode.PlayOnly)]
    void DeactivateShield()
    {
        if (active)
        {
            UIController.instance.StopGameCountdownTimer();
            SollaVik.Messenger.RemoveListener<NCountdownTimerComplete>(OnCountDownComplete);
        }
        if (PlayerController.instance != null)
        {
            PlayerController.instance.bulletStormBodyCollider.gameObject.SetActive(true);
        }
        _animator.SetTrigger("Deactivate");
        _animator.SetBool("Blinking", false);
        _collider.enabled = false;
        active = false;
        blinking = false;
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        // Any collider entering the shield's trigger plays Impact; the collider is enabled only
        // while the shield is active.
        _animator.SetTrigger("Impact");
    }

    void OnCountDownComplete(NCountdownTimerComplete msg)
    {
        SollaVik.Messenger.RemoveListener<NCountdownTimerComplete>(OnCountDownComplete);
        DeactivateShield();
    }

    void LateUpdate()
    {
        if (!active)
            return;
        // Example with ActivatedTime 5 and blinkTime 2: blinking starts once more than 3 seconds
        // have passed, and the flag keeps this from repeating every frame.
        if (!blinking && Time.time - startTime > ActivatedTime - blinkTime)
        {
            _animator.SetBool("Blinking", true);
            blinking = true;
        }
    }
}
