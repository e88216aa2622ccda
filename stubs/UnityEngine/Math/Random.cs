// Stand-in for UnityEngine's Random (UnityEngine.CoreModule): only what src/ uses, plus InitState so a
// host or test can make it repeat.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random();

        // The same seed gives the same sequence.
        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        // 0..1, both ends included.
        public static float value => (float)(generator.Next(0, 16777217) / 16777216.0);

        // min..max, both ends included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        // min..max-1; min when the range is empty. With max below min it counts down: max+1..min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                return minInclusive + generator.Next(maxExclusive - minInclusive);
            }
            if (minInclusive > maxExclusive)
            {
                return minInclusive - generator.Next(minInclusive - maxExclusive);
            }
            return minInclusive;
        }
    }
}
