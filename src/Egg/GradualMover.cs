using UnityEngine;

namespace Egg
{
    public class GradualMover : Patroller
    {
        public PukeToActivate pukeBucket;

        protected override void Update()
        {
            if (oneshotDone) return;

            Vector3 translation;
            oneshotDone = path.GetNextPositionOneshot(ref pathPosition, moveSpeed * pukeBucket.currentPuke / 100f, out translation);
            pukeBucket.currentPuke = new int();
            transform.position = translation;

        }
    }
}
