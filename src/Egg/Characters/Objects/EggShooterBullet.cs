/*
 * A straight-flying bullet that dies on any collisionMask contact. On a player it dispatches
 * player death only for the BodyCollider and ignores the player's other colliders. It also listens
 * to animator events on its own object and re-broadcasts the impact-start event as an impact
 * message carrying this bullet.
 */
using Egg.AnimatorUtilities;
using Egg.Characters.Player;
using Egg.Messages;
using Egg.Utils;
using UnityEngine;

namespace Egg.Characters.Objects
{
    public class EggShooterBullet : Bullet
    {
        protected override void Awake()
        {
            // Registered only in Awake, so each object subscribes once rather than on every reuse.
            SollaVik.Messenger.AddListener<NAnimatorEvent>(OnAnimationEvent, gameObject);
            base.Awake();
        }

        protected override void OnTriggerEnter2D(Collider2D collider)
        {
            if (!LayerMaskUtils.Contains(collisionMask, collider.gameObject.layer)) return;

            if (collider.gameObject.CompareTag("Player"))
            {
                var bodyCollider = collider.GetComponent<BodyCollider>();
                if (bodyCollider == null) return;
                
                _msgPlayerDeath.source = gameObject;
                _msgPlayerDeath.killtype = KillType.Normal;
                SollaVik.Messenger.Dispatch(_msgPlayerDeath);
            }

            Kill();
        }

        static AEggShooterBulletImpact _msgImpact = new AEggShooterBulletImpact();

        void OnAnimationEvent(NAnimatorEvent msg)
        {
            if (msg.animEvent == CharacterAnimatorEvent.EggShooterBulletImpactStart)
            {
                // The static message is shared, so its bullet field is set right before each
                // dispatch.
                _msgImpact.bullet = this;
                SollaVik.Messenger.Dispatch(_msgImpact);
            }
        }
    }
}
