// Stand-in for the Unity engine: Resources (files under Resources/ next to the program).
using System;
using System.IO;
using System.Linq;
namespace UnityEngine
{
    public static class Resources
    {
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");
        static string[] Extensions(Type t) => t == typeof(TextAsset) ? new[] { ".txt", ".json", ".csv", ".bytes" }
            : t == typeof(AudioClip) ? new[] { ".mp3", ".wav", ".ogg" } : new string[0];

        static Object FromFile(Type t, string file, string path) =>
            t == typeof(TextAsset) ? new TextAsset(File.ReadAllText(file), Path.GetFileName(path)) : new AudioClip(path);

        public static T Load<T>(string path) where T : Object
        {
            // Types other than TextAsset and AudioClip have no extensions, so Load gives null and
            // LoadAll an empty array, where Unity would load sprites, textures or prefabs.
            foreach (var ext in Extensions(typeof(T)))
            {
                string file = Path.Combine(Root, path + ext);
                if (File.Exists(file)) return (T)FromFile(typeof(T), file, path);
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            var exts = Extensions(typeof(T));
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => exts.Contains(Path.GetExtension(f))).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => (T)FromFile(typeof(T), f, Path.GetRelativePath(Root, f)[..^Path.GetExtension(f).Length].Replace('\\', '/'))).ToArray();
        }
    }
}
