/*
 * Advances along its Patroller path only in proportion to puke collected in pukeBucket, then
 * clears that count; moveSpeed 2 with 5 collected steps 0.1 along the path that frame.
 */
using UnityEngine;

namespace Egg
{
    public class GradualMover : Patroller
    {
        public PukeToActivate pukeBucket;

        protected override void Update()
        {
            // Once the one-shot path reports completion, the object stops for good.
            if (oneshotDone) return;

            Vector3 position;
            oneshotDone = path.GetNextPositionOneshot(ref pathPosition, moveSpeed * pukeBucket.currentPuke / 100f, out position);
            pukeBucket.currentPuke = 0;
            transform.position = position;

        }
    }
}
