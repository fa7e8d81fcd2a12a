/*
 * Extends the bouncing bullet by steering it before the base movement runs. On enable it takes one
 * snapshot of the player's position and turns toward that fixed point until the point is above the
 * bullet. After a bounce it turns toward the boss's current position until the boss is below it.
 * Turning is capped at angleSpeed degrees per second. Begin also announces the launch through a
 * message.
 */
using Egg.Characters.Player;
using Egg.Messages;
using SollaVik;
using UnityEngine;

namespace Egg.Characters.Objects
{
    [RequireComponent(typeof(CircleCollider2D))]
    public class AuntEggHomingBullet : AuntEggBullet
    {
        Vector2 playerPos;

        public float angleSpeed = 45f;
        
        bool homing = true;
        bool homingRet = true;

        protected override void OnEnable()
        {
            // A single snapshot taken at enable; later player movement is not followed.
            playerPos = PlayerController.instance.transform.position;
            homing = true;
            homingRet = true;

            // Called after the flags are set, so the base resets run last.
            base.OnEnable();
        }

        static AHomingMissileFired _audioMsg = new AHomingMissileFired();

        public override void Begin()
        {
            // The message object is static and shared, so the bullet field is overwritten before
            // each dispatch.
            _audioMsg.bullet = gameObject;
            Messenger.Dispatch(_audioMsg);
            
            base.Begin();
        }

        protected override void Update()
        {
            if (!updating) return;

            // Each phase has its own flag. Once a flag is cleared, steering stays off for that
            // phase until the next enable.
            if (ret ? homingRet : homing)
            {
                var target = ret ? (Vector2)AuntBoss.Instance.transform.position : playerPos;

                Vector2 diff = target - (Vector2) transform.position;
                
                if (!ret)
                {
                    if (diff.y > 0) homing = false;       
                }
                else
                {
                    if (diff.y < 0) homingRet = false;   
                }

                var curAngle = transform.rotation.eulerAngles.z;
                
                float rot = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;

                var step = angleSpeed * Time.deltaTime;
                // DeltaAngle takes the short way round. With angleSpeed 45 and deltaTime 0.02,
                // step is 0.9. From 350 toward 10, delta is +20, so the result is 350.9.
                var delta = Mathf.DeltaAngle(curAngle, rot);
                float finalAngle;
                if (Mathf.Abs(delta) < step)
                {
                    finalAngle = rot;
                }
                else
                {
                    finalAngle = curAngle + Mathf.Sign(delta) * step;
                }

                transform.rotation = Quaternion.Euler(0, 0, finalAngle);
            }
            
            // Runs after steering so this frame's movement already uses the new heading.
            base.Update();
        }
    }
}
