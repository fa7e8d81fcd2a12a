/*
 * Kill zone: when the player's body collider touches it, it sends an instant player-death message
 * and then deactivates its own object, so it fires once until something reactivates it.
 */
using UnityEngine;
using Egg.Messages;
using SollaVik;
using Egg.Characters.Player;

namespace Egg.Characters {

	[RequireComponent(typeof(BoxCollider2D))]
	public class FootCollider : MonoBehaviour
	{
        /// <summary>
        /// Static message shared by every instance; its fields are set before each dispatch.
        /// </summary>
        static CTriggerPlayerDeath _msgPlayerDeath = new CTriggerPlayerDeath();

        void OnTriggerEnter2D(Collider2D other)
		{
            if (!gameObject.activeSelf) {
                return;
            }

            if (!other.CompareTag(Enemy.PLAYER_TAG)) {
                return;
            }

            BodyCollider bodyCollider = other.GetComponent<BodyCollider>();
            if (bodyCollider == null) {
                return;
            }

            _msgPlayerDeath.source = this.gameObject;
            _msgPlayerDeath.killtype = KillType.Instant;
            Messenger.Dispatch(_msgPlayerDeath);
            gameObject.SetActive(false);
        }

    }
}
