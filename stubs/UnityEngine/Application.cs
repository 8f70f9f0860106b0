// Stand-in for the Unity engine: Application and RuntimePlatform (a desktop player; scenes come from the host).
using System;
using System.IO;
namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("GAME_DATA_PATH")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        // The game's data folder: Resources/ sits in it, as it does in Assets/ in the editor.
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static void OpenURL(string url) => Host.Print("open " + url);
        public static void LoadLevel(string name) => Host.pendingScene = name;
    }
}
