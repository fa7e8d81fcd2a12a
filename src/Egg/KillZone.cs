using Egg.Characters;
using Egg.Characters.Player;
using Egg.Messages;
using SollaVik;
using UnityEngine;

namespace Egg
{
    /// <summary>
    /// An area that kills the player whose body enters it, such as the bottom of a pit; with
    /// Offscreen the player first falls out of view.
    /// </summary>
    [RequireComponent(typeof(Collider2D))]
    public class KillZone : MonoBehaviour
    {
        public KillType killType = KillType.Offscreen;

        static CTriggerPlayerDeath _msgPlayerDeath = new CTriggerPlayerDeath();

        void OnTriggerEnter2D(Collider2D other)
        {
            if (!other.CompareTag(Enemy.PLAYER_TAG) || other.GetComponent<BodyCollider>() == null) return;

            _msgPlayerDeath.source = gameObject;
            _msgPlayerDeath.killtype = killType;
            Messenger.Dispatch(_msgPlayerDeath);
        }
    }
}
