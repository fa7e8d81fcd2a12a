using Egg;
using Egg.Characters.Player;
using Egg.Messages;
using Egg.Puke;
using SollaVik;
using UnityEngine;

/// <summary>
/// A place the player comes back to after dying. It activates when the player first reaches its
/// trigger, keeping the puke type the player has then (a rocket is only borrowed, so the type
/// before it is kept); the checkpoint activated last is where the player respawns, and with the
/// player the level's objects go back to their start.
/// </summary>
public class Checkpoint : MonoBehaviour
{
    public static Checkpoint LastCheckpoint;

    public bool active;
    public PukeType savedPukeType = PukeType.Normal;

    /// <summary>
    /// Activating makes this the respawn point; deactivating the current one leaves none.
    /// </summary>
    public void Activate(bool isActive)
    {
        active = isActive;

        if (isActive)
        {
            LastCheckpoint = this;
        }
        else if (LastCheckpoint == this)
        {
            LastCheckpoint = null;
        }
    }

    void Awake()
    {
        Messenger.AddListener<CRestoreStartPositions>(OnPlayerRespawn);
    }

    void OnPlayerRespawn(CRestoreStartPositions msg)
    {
        if (LastCheckpoint != this) return;

        foreach (GameObject root in gameObject.scene.GetRootGameObjects())
        {
            foreach (IRespawnable respawnable in root.GetComponentsInChildren<IRespawnable>(true))
            {
                if (!(respawnable is PlayerController)) respawnable.Respawn();
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (active || !other.CompareTag("Player") || PlayerController.instance == null) return;

        savedPukeType = PlayerController.instance.currentPukeTypeIgnoreRocket;
        Activate(true);

        // The activation clip raises CheckPointExplode for its sound.
        Animator animator = GetComponentInChildren<Animator>();
        if (animator != null) animator.SetTrigger("Activate");
    }

    void OnDestroy()
    {
        Messenger.RemoveListener<CRestoreStartPositions>(OnPlayerRespawn);
        if (LastCheckpoint == this) LastCheckpoint = null;
    }
}
