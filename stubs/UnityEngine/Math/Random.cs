// Stand-in for the Unity engine's Random (UnityEngine): seedable pseudo-random numbers over System.Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static int s_Seed = Environment.TickCount;
        static System.Random s_Random = new System.Random(s_Seed);

        public static int seed
        {
            get => s_Seed;
            set { s_Seed = value; s_Random = new System.Random(value); }
        }

        // Max exclusive for ints (max returned when max <= min), inclusive for floats, as Unity.
        public static int Range(int min, int max) => max <= min ? min : s_Random.Next(min, max);
        public static float Range(float min, float max) => min + (float)s_Random.NextDouble() * (max - min);
    }
}
