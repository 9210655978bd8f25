// Stands in for Unity's UnityEngine.Random: a seeded System.Random, so runs can be replayed.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random(0);

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        /// <summary>
        /// min inclusive, max exclusive.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            return generator.Next(minInclusive, maxExclusive);
        }

        /// <summary>
        /// Between min and max, both inclusive.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);
        }
    }
}
