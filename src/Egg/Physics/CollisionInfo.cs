/*
 * Holds per-move collision state for a raycast body: contact on each side, slope angles, ground
 * distance, facing and fall-through status. Reset saves below and slopeAngle into their Old fields
 * before clearing contact and slope flags, including above, so it must run before new casts.
 */
using UnityEngine;

namespace Egg.Physics
{
    [System.Serializable]
    public struct CollisionInfo
    {
        public bool above, below;
        public bool left, right;
        public bool belowOld;
        public bool stuck;
        public bool atLedge;

        public bool climbingSlope;
        public bool descendingSlope;
        public float slopeAngle, slopeAngleOld;
        public float slopeAngleCurrentGround, slopeAngleCurrentSide;
        public float groundDistance;
        public Vector3 velocityOld;
        public int faceDir;
        public bool fallingThroughPlatform;

        public void Reset()
        {
            belowOld = below;

            above = below = false;
            left = right = false;
            climbingSlope = false;
            descendingSlope = false;

            slopeAngleOld = slopeAngle;
            slopeAngle = 0;
        }
    }
}
