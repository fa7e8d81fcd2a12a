/*
 * Moves each polygon vertex sideways by the extrusion distance, along the left normal of its
 * incoming edge. It also shifts the vertex along that edge by the tangent of half the difference
 * between the incoming and outgoing edge angles. An optional transformation is then applied to
 * each moved point, and the results go into a new array, leaving the input unchanged.
 */
using System;
using UnityEngine;

namespace SollaVik
{
    public static class GeometryHelper
    {
        public static Vector2[] ExtrudePolygon(Vector2[] verts, float extrusion, Func<Vector2, Vector2> transformation = null)
        {
            var nVerts = verts.Length;
            var newVerts = new Vector2[nVerts];
            for (int i = 0; i < nVerts; i++)
            {
                var a = verts[(int)Mathf.Repeat(i - 1, nVerts - 1)];
                var b = verts[i];
                var c = verts[(int)Mathf.Repeat(i + 1, nVerts - 1)];

                var dirBA = (b - a).normalized;
                var dirCB = (c - b).normalized;

                var angBA = Mathf.Atan2(dirBA.y, dirBA.x);
                var angCB = Mathf.Atan2(dirCB.y, dirCB.x);
                // The difference of the incoming and outgoing edge angles in radians. It is zero
                // where the two edges are collinear.
                var angAve = angBA - angCB;

                // Worked example: with incoming direction (1,0) and a straight continuation,
                // angAve is 0 and tan(0) is 0, so with extrusion 2 the vertex moves only along the
                // normal (0,1), by (0,2).
                b += (dirBA * Mathf.Tan(angAve * 0.5f) + new Vector2(-dirBA.y, dirBA.x)) * extrusion;

                if (transformation != null)
                {
                    b = transformation.Invoke(b);
                }

                newVerts[i] = b;

            }

            return newVerts;
        }
    }
}
