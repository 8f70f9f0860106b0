// Stand-in for the Unity engine: Time (1/60 s of game time a frame, scaled by timeScale).
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        internal static double clock;
    }
}
