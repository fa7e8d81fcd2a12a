/*
 * A projectile that bounces back once. While outbound it dies on any collisionMask contact and
 * sends a player-death message on the player's body collider. On touching a bounceCollisionMask
 * layer it turns to face away from that object, takes the return radius and speed, plays "Return"
 * and restarts its lifetime. After that only returnCollisionMask layers count, and it kills any
 * Enemy it touches. Awake records the inspector speed and radius so each OnEnable can restore them
 * on reuse.
 */
using System;
using Egg.CameraSystem;
using Egg.Characters.Player;
using Egg.Messages;
using Egg.Utils;
using SollaVik;
using UnityEngine;

namespace Egg.Characters.Objects
{
    [RequireComponent(typeof(CircleCollider2D))]
    public class AuntEggBullet : Bullet
    {
        public LayerMask bounceCollisionMask;
        public LayerMask returnCollisionMask;
        float awakeSpeed;
        
        public float returnSpeed = 10f;
        public float returnColliderRadius;
        
        float awakeColliderRadius;

        protected bool ret;

        protected override void Awake()
        {
            // Captured once so OnEnable can undo the returnSpeed set by a bounce.
            awakeSpeed = speed;
            
            base.Awake();
            
            if (_collider is CircleCollider2D) awakeColliderRadius = ((CircleCollider2D) _collider).radius;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // A reused bullet must start outbound with its original radius and speed.
            ret = false;
            if (_collider is CircleCollider2D) ((CircleCollider2D)_collider).radius = awakeColliderRadius;
            speed = awakeSpeed;
        }

        protected override void Update()
        {
            base.Update();
            
            // base.Update may have just despawned or stopped the bullet, so the screen-top check
            // is skipped then.
            if (!updating) return;

            // The top edge of an orthographic view is camera y plus orthographicSize. With camera
            // y 5 and size 4 the top is 9, so with returnColliderRadius 0.5 the bullet despawns
            // above 9.5.
            float screenTopY = CameraController.Instance.camera.transform.position.y + CameraController.Instance.camera.orthographicSize;

            if (transform.position.y > screenTopY + returnColliderRadius) Despawn();
        }

        protected override void OnTriggerEnter2D(Collider2D collider)
        {
            if (ret)
            {
                // Once returning, outbound collision and bounce layers are ignored.
                if (!LayerMaskUtils.Contains(returnCollisionMask, collider.gameObject.layer)) return;

                var enemy = collider.GetComponent<Enemy>();
                if (enemy != null) enemy.Kill();
                
                Kill();
            }
            else
            {
                if (LayerMaskUtils.Contains(bounceCollisionMask, collider.gameObject.layer))
                {
                    // The vector points from the hit object to the bullet, so the new heading
                    // leads away from it.
                    var diff = (Vector2) transform.position - (Vector2) collider.transform.position;
                    var finalAngle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
                    // Snaps to 15-degree steps. For example 37 / 15 = 2.47, which rounds to 2 and
                    // gives 30 degrees.
                    finalAngle = Mathf.Round(finalAngle / 15f) * 15f;
                    transform.rotation = Quaternion.Euler(0, 0, finalAngle);
                    
                    ret = true;
                    if (_collider is CircleCollider2D) ((CircleCollider2D)_collider).radius = returnColliderRadius;
                    _animator.SetTrigger("Return");
                    speed = returnSpeed;

                    // Restarts the lifetime clock so the return leg gets a full lifetime.
                    startTime = Time.time;
                }
                else
                {
                    if (!LayerMaskUtils.Contains(collisionMask, collider.gameObject.layer)) return;

                    // Player colliders other than BodyCollider are ignored entirely, with no Kill.
                    if (collider.CompareTag("Player"))
                    {
                        if (collider.GetComponent<BodyCollider>() != null)
                        {
                            _msgPlayerDeath.source = gameObject;
                            _msgPlayerDeath.killtype = KillType.Normal;
                            Messenger.Dispatch(_msgPlayerDeath);
                        }
                        else return; 
                    }
                    
                    Kill();

                }
            }
        }

    }
}
