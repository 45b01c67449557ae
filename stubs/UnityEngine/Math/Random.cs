// Stands in for Unity's UnityEngine.Random: one shared stream on System.Random.

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Random = new System.Random();

        // [0, 1], both ends included, as Unity's.
        public static float value { get { return s_Random.Next(0, (1 << 24) + 1) / (float)(1 << 24); } }

        // Float range: max is included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        // Int range: max is excluded; min == max gives min; min > max gives a value in (max, min].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
                return s_Random.Next(minInclusive, maxExclusive);
            if (minInclusive > maxExclusive)
                return (int)(minInclusive - s_Random.NextInt64(0, (long)minInclusive - maxExclusive));
            return minInclusive;
        }
    }
}
