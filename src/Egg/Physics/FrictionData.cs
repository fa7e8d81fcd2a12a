/*
 * Pairs friction and resistance factors, each limited to 0–1 in the Inspector; Zero sets both to
 * 0.
 */
using UnityEngine;

namespace Egg.Physics
{
    [System.Serializable]
    public struct FrictionData
    {
        public static FrictionData Zero = new FrictionData() { Friction = 0f, Resistance = 0f };

        [Range(0f, 1f)]
        public float Friction;

        [Range(0f, 1f)]
        public float Resistance;

    }
}
