// Stand-in for the Unity engine: PlayerPrefs (a JSON file in Application.persistentDataPath).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store { public Dictionary<string, int> Ints = new(); public Dictionary<string, string> Strings = new(); }
        static readonly JsonSerializerOptions Options = new() { IncludeFields = true };
        static Store store;
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Store Data
        {
            get
            {
                // A change of Application.persistentDataPath reloads the store from the new path's
                // file and drops values not yet saved, unlike Unity, which keeps one store for the
                // whole run.
                if (store == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    store = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(loadedFrom), Options) : new Store();
                }
                return store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.Ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) { Data.Ints[key] = value; }
        public static string GetString(string key, string defaultValue = "") => Data.Strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) { Data.Strings[key] = value; }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, Options));
        }
    }
}
