// Stand-in for the Unity engine: JsonUtility (System.Text.Json over public fields).
using System.Text.Json;
namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions Options = new() { IncludeFields = true };
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), Options);
    }
}
