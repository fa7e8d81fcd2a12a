/*
 * Holds an ordered list of points and turns a float path position into a world point, with the
 * whole part picking a segment and the fraction giving progress along it. A looping path closes
 * from the last point back to the first and wraps positions every Count. Otherwise the path goes
 * out and back, with positions from 0 up to twice the last index folded by FoldIndex.
 * GetNewPathPosition converts a world distance into path position by walking segment by segment,
 * and the movers, GetPositionAt and GetLengthAtPath all read segment ends from GetPathPoints.
 */
using UnityEngine;
using System.Collections.Generic;
[ExecuteInEditMode]
public class PatrolPath : ExposedBehaviour
{
    public List<Transform> pathPoints;
    public bool loop;

    /// <summary>
    /// Mirrors an index at the last point; with four points, 0 to 6 map to 0, 1, 2, 3, 2, 1, 0.
    /// </summary>
    int FoldIndex(int x)
    {
        return loopConstant - Mathf.Abs(x - loopConstant);
    }

    private int loopConstant
    {
        get
        {
            return pathPoints.Count - 1;
        }
    }

    [ExposeProperty]
    public float pathLength
    {
        get
        {
            float length = 0;
            for(int i = 0; i < pathPoints.Count - 1; i++)
            {
                length += Vector3.Distance(pathPoints[i].position, pathPoints[i + 1].position);
            }
            if(loop)
            {
                length += Vector3.Distance(pathPoints[0].position, pathPoints[pathPoints.Count - 1].position);
            }
            else
            {
                // An out-and-back path covers each segment twice per cycle.
                length *= 2;
            }
            return length;
        }
    }

    public Vector3 GetPositionAt(float pathPosition)
    {
        pathPosition = Mathf.Repeat(pathPosition, loop ? pathPoints.Count : loopConstant*2);
        float t = pathPosition % 1;
        
        // Whole positions return the point itself. This is needed because position 6 on a 4-point
        // back-and-forth path folds to index 0 through FoldIndex.
        if (t == 0)
        {
            return pathPoints[loop ? (int)pathPosition : FoldIndex((int)pathPosition)].position;
        }
        
        Vector3 prevPos, nextPos;
        GetPathPoints(out prevPos, out nextPos, pathPosition, 0);
        return prevPos * (1 - t) + nextPos * t;
    }

    public bool GetNextPositionOneshot(ref float pathPosition, float distance, out Vector3 position)
    {
        GetNewPathPosition(ref pathPosition, distance);
        bool end = false;
        // A one-shot stops at either end instead of wrapping, and reports true when it hits one.
        if(pathPosition < 0 || pathPosition > loopConstant)
        {
            pathPosition = Mathf.Clamp(pathPosition, 0, loopConstant);
            end = true;
        }
        Vector3 prevPos, nextPos;
        GetPathPoints(out prevPos, out nextPos, pathPosition, distance);
        position = Vector3.Lerp(prevPos, nextPos, pathPosition % 1);
        return end;
    }

    public void GetNextPosition(ref float pathPosition, float distance, out Vector3 position)
    {
        GetNewPathPosition(ref pathPosition, distance);
        
		pathPosition = Mathf.Repeat(pathPosition, loop ? pathPoints.Count : loopConstant*2);
        
        Vector3 prevPos, nextPos;
        GetPathPoints(out prevPos, out nextPos, pathPosition, distance);
        position = Vector3.Lerp(prevPos, nextPos, pathPosition % 1);
    }

    void GetNewPathPosition(ref float pathPosition, float distance)
    {
        // Caps the walk at 1000 segment crossings.
        for (int safe = 0; safe < 1000; safe++)
        {
            if (distance == 0)
            {
                return;
            }
            Vector3 pointA, pointB;
            GetPathPoints(out pointA, out pointB, pathPosition, distance);
            float pathPointPosition = Mathf.Repeat(pathPosition, 1);
            // Moving backwards from a whole point counts as the end of the previous segment,
            // matching GetPathPoints.
            if (pathPointPosition == 0 && Mathf.Sign(distance) < 0)
            {
                pathPointPosition += 1;
            }

            float segmentLength = Vector3.Distance(pointA, pointB);
            float percent = distance / segmentLength;
            // Example: segment length 2, at 0.5, distance 1.5 gives percent 0.75; the excess 0.25
            // of the segment becomes distance 0.5 and the position moves to the next point before
            // looping again.
            if (pathPointPosition + percent > 1)
            {
                distance = segmentLength * (pathPointPosition + percent - 1);
                pathPosition += 1 - pathPointPosition;
            }
            else if (pathPointPosition + percent < 0)
            {
                // A backward overrun keeps the negative remainder and moves to the start of this
                // segment.
                distance = segmentLength * (pathPointPosition + percent);
                pathPosition -= pathPointPosition;
            }
            else
            {
                pathPosition += percent;
                return;
            }
        }
    }

    public float GetLengthAtPath(float pathPosition)
    {
        float length = 0;
        
        // Adds whole segments up to the whole part; the out-and-back path folds indexes so the
        // return leg reuses the same segments.
        for(int i = 1; i <= pathPosition; i++)
        {
            if (loop)
            {
                length += (pathPoints[i].position - pathPoints[i-1].position).magnitude;
            }
            else
            {
                length += (pathPoints[FoldIndex(i)].position - pathPoints[FoldIndex(i-1)].position).magnitude;
            }
        }
        
        if (pathPosition%1 == 0)
        {
            return length;
        }
        
        Vector3 prevPos, nextPos;
        // A positive distance keeps the segment that starts at the whole part.
        GetPathPoints(out prevPos, out nextPos, pathPosition, 1);
        length += (nextPos - prevPos).magnitude * (pathPosition % 1);

        return length;
    }

    void GetPathPoints(out Vector3 prevPos, out Vector3 nextPos, float pathPosition, float distance)
    {
        float t = Mathf.Repeat(pathPosition, loop ? pathPoints.Count : loopConstant*2);
        // At a whole point with backward motion, t steps back one so the segment ending at that
        // point is used; the second Repeat wraps -1 to the last segment.
        if (t % 1 == 0 && Mathf.Sign(distance) < 0)
        {
            t--;
        }

        int p = (int)(Mathf.Repeat(t, loop ? pathPoints.Count : loopConstant*2));
        if (loop)
        {
            prevPos = pathPoints[p].position;
            nextPos = pathPoints[(int)(Mathf.Repeat(p + 1, pathPoints.Count))].position;
        }
        else
        {
            prevPos = pathPoints[FoldIndex(p)].position;
            nextPos = pathPoints[FoldIndex((int)(Mathf.Repeat(p + 1, loopConstant*2)))].position;
        }
    }

    public void OnDrawGizmos()
    {
        if (pathPoints != null && pathPoints.Count > 1)
        {
            Gizmos.color = Color.red;
            for (int i = 0; i < pathPoints.Count - 1; i++)
            {
                // Segments with a missing start point are skipped.
                if (pathPoints[i] != null)
                {
                    Gizmos.DrawLine(pathPoints[i].position, pathPoints[i + 1].position);
                }
            }
            if (loop && pathPoints[pathPoints.Count - 1] != null)
            {
                Gizmos.DrawLine(pathPoints[0].position, pathPoints[pathPoints.Count - 1].position);
            }
        }
    }

}
