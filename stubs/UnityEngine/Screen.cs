// Stand-in for the Unity engine: Screen (a 720x1280 phone screen).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 720;
        public static int height => 1280;
    }
}
