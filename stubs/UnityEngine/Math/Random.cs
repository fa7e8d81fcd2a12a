// Stand-in for the Unity engine: Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        /// <summary>Engine.Reset starts one same sequence again, as it starts time again.</summary>
        internal static void Reset() { rng = new System.Random(1); }

        public static float value => rng.Next(16777217) / 16777216f;
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => min < max ? rng.Next(min, max) : min > max ? rng.Next(max + 1, min + 1) : min;
    }
}
