using System.Collections.Generic;
using UnityEngine;

namespace Egg.Puke
{
    /// <summary>
    /// The stains of one puke type, each for a range of surface angles (floor, walls, ceiling).
    /// </summary>
    public class WorldPukeData : ScriptableObject
    {
        public List<WorldPukeGraphics> graphics = new List<WorldPukeGraphics>();

        /// <summary>
        /// No stain is put this close to a collider corner sharper than cornerAngle, where it
        /// would hang over the edge.
        /// </summary>
        public float cornerDistance = 0.2f;
        public float cornerAngle = 45f;

        /// <param name="angle">Angle of the surface normal in degrees (90 is the floor).</param>
        /// <param name="squareDistance">Squared distance to the nearest corner of the collider.</param>
        /// <param name="edgeAngle">How sharply the collider's outline turns at that corner.</param>
        public WorldPukeGraphics GetGraphics(float angle, float squareDistance, float edgeAngle)
        {
            if (squareDistance < cornerDistance * cornerDistance && edgeAngle > cornerAngle)
            {
                return null;
            }

            foreach (WorldPukeGraphics g in graphics)
            {
                if (Mathf.Abs(Mathf.DeltaAngle(angle, g.surfaceAngle)) <= g.angleRange)
                {
                    return g;
                }
            }
            return null;
        }

        [System.Serializable]
        public class WorldPukeGraphics
        {
            public float surfaceAngle = 90f;
            public float angleRange = 45f;
            public float angleOffsett;
            public WorldPuke graphics;
        }
    }
}
