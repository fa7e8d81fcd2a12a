using System.Collections.Generic;
using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Compares Vector2 keys by their exact components, for dictionaries keyed by grid positions.
    /// </summary>
    public class Vector2Comparer : IEqualityComparer<Vector2>
    {
        public static readonly Vector2Comparer Instance = new Vector2Comparer();

        public bool Equals(Vector2 a, Vector2 b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public int GetHashCode(Vector2 v)
        {
            return v.x.GetHashCode() * 397 ^ v.y.GetHashCode();
        }
    }
}
