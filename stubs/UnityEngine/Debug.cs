// Stand-in for the Unity engine: Debug (the console, through Host.Print).
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Host.Print(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Host.Print("Warning: " + (message?.ToString() ?? "Null"));
        public static void LogError(object message) => Host.Print("Error: " + (message?.ToString() ?? "Null"));
    }
}
