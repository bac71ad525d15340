// Stand-in for the engine's Random: a seeded global generator.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_random = new System.Random(0);

        internal static void reset() { s_random = new System.Random(0); }

        /// <summary>min inclusive, max exclusive (max itself when they are equal).</summary>
        public static int Range(int min, int max) { return max <= min ? min : s_random.Next(min, max); }

        /// <summary>Both ends inclusive.</summary>
        public static float Range(float min, float max) { return min + (float)s_random.NextDouble() * (max - min); }

        public static float value { get { return (float)s_random.NextDouble(); } }
    }
}
