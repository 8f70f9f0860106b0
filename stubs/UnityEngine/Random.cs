// Stand-in for the Unity engine: Random.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) { rng = new System.Random(seed); }
        // max excluded
        public static int Range(int min, int max) => rng.Next(min, max);
        // max included
        public static float Range(float min, float max) => min + (max - min) * (rng.Next(0x1000001) / (float)0x1000000);
    }
}
