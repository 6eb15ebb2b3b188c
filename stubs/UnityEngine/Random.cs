// Stand-in for UnityEngine.Random (Unity engine): static random numbers.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random Rng = new System.Random();

        // In [0,1], both ends included.
        public static float value
        {
            get { return (float)(Rng.Next() / (double)(int.MaxValue - 1)); }
        }

        // In [min,max], both ends included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // In [min,max): max is excluded. If max < min, in (max,min].
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return Rng.Next(min, max);
            return max + 1 + Rng.Next(min - max);
        }
    }
}
