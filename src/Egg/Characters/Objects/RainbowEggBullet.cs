/*
 * A bullet that announces itself each time it is enabled. When it hits the player's body collider,
 * it sends a shield-state command instead of a death message. Any other collisionMask hit simply
 * kills it.
 */
using System;
using Egg.Characters.Player;
using Egg.Messages;
using Egg.Utils;
using SollaVik;
using UnityEngine;

namespace Egg.Characters.Objects
{
    public class RainbowEggBullet : Bullet
    {
        public Animator animator;

        static CSetShieldState _shieldMsg = new CSetShieldState();
        static ARainbowEggFired _audioMsg = new ARainbowEggFired();

        protected override void OnEnable()
        {
            base.OnEnable();
            // Sent on every enable, so each reuse from a pool is announced again.
            _audioMsg.bullet = gameObject;
            Messenger.Dispatch(_audioMsg);
        }

        protected override void OnTriggerEnter2D(Collider2D collider)
        {
            if (!LayerMaskUtils.Contains(collisionMask, collider.gameObject.layer)) return;

            if (collider.CompareTag("Player"))
            {
                if (collider.GetComponent<BodyCollider>() != null)
                {
                    // The shared message is dispatched without any fields being set here.
                    Messenger.Dispatch(_shieldMsg);
                }
                else return;
            }

            Kill();
        }
    }
}
