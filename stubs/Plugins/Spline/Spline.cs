// Stand-in for the Spline plug-in: a Catmull-Rom path through its child nodes, sampled by arc length.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A control point of a Spline: a child GameObject of the spline; Position is its world position.</summary>
public class SplineNode : MonoBehaviour
{
    public Vector3 Position { get { return transform.position; } set { transform.position = value; } }
}

/// <summary>
/// The path runs through the SplineNode children in sibling order (read again by UpdateSpline).
/// GetPositionOnSpline(0..1) is by distance along the curve, so equal steps move at an even speed.
/// </summary>
public class Spline : MonoBehaviour
{
    private const int SamplesPerSegment = 16;
    private SplineNode[] nodes;

    public SplineNode[] SegmentNodes { get { return Nodes(); } }

    public float Length { get { return PathLength(Sample()); } }

    /// <summary>Adds a node at the end of the path (at the spline's position) and returns its GameObject.</summary>
    public GameObject AddSplineNode()
    {
        var go = new GameObject("Node " + (Nodes().Length + 1));
        go.transform.SetParent(transform, false);
        go.AddComponent<SplineNode>();
        UpdateSpline();
        return go;
    }

    public void UpdateSpline()
    {
        var list = new List<SplineNode>();
        foreach (Transform child in transform)
        {
            SplineNode node = child.GetComponent<SplineNode>();
            if (node != null) list.Add(node);
        }
        nodes = list.ToArray();
    }

    public Vector3 GetPositionOnSpline(float param)
    {
        List<Vector3> pts = Sample();
        if (pts.Count == 1) return pts[0];
        float target = Mathf.Clamp01(param) * PathLength(pts);
        for (int i = 1; i < pts.Count; i++)
        {
            float d = Vector3.Distance(pts[i - 1], pts[i]);
            if (target <= d && d > 0f) return Vector3.Lerp(pts[i - 1], pts[i], target / d);
            target -= d;
        }
        return pts[pts.Count - 1];
    }

    private static float PathLength(List<Vector3> pts)
    {
        float length = 0f;
        for (int i = 1; i < pts.Count; i++) length += Vector3.Distance(pts[i - 1], pts[i]);
        return length;
    }

    private SplineNode[] Nodes()
    {
        if (nodes == null || System.Array.Exists(nodes, n => n == null)) UpdateSpline();
        return nodes;
    }

    /// <summary>Points along the curve: uniform Catmull-Rom between each pair of nodes, end nodes repeated.</summary>
    private List<Vector3> Sample()
    {
        SplineNode[] n = Nodes();
        var pts = new List<Vector3>();
        if (n.Length == 0) { pts.Add(transform.position); return pts; }
        pts.Add(n[0].Position);
        for (int i = 0; i + 1 < n.Length; i++)
        {
            Vector3 p0 = n[Mathf.Max(i - 1, 0)].Position, p1 = n[i].Position, p2 = n[i + 1].Position, p3 = n[Mathf.Min(i + 2, n.Length - 1)].Position;
            for (int s = 1; s <= SamplesPerSegment; s++)
            {
                float t = (float)s / SamplesPerSegment, t2 = t * t, t3 = t2 * t;
                pts.Add(0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3));
            }
        }
        return pts;
    }
}
