/*
 * Adds two range draws to System.Random: an integer range that includes both ends and a float
 * range that includes min but not max. A reversed range collapses to its minimum.
 */
using System;

/// Engine-agnostic set of utilities to make Random do cool things.
namespace AssemblyCSharp
{
    public static class RandomExtensions
    {
        public static int Next(this Random rand, int min, int max)
        {
            if (max < min)
            {
                max = min;
            }

            // For min 2 and max 5 this draws Next(4), which gives 0 to 3, so the result is 2 to 5.
            return rand.Next(max - min + 1) + min;
        }

        public static float Next(this Random rand, float min, float max)
        {
            if (max < min)
            {
                max = min;
            }

            return (float)rand.NextDouble() * (max - min) + min;
        }
    }
}
