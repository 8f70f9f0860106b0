// Stand-in for SimpleJSON: JSON nodes read through System.Text.Json; a missing key or index gives a node equal to null.
using System.Collections;
using System.Globalization;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public static class JSON
    {
        // Text that is not JSON gives null.
        public static JSONNode Parse(string aJSON)
        {
            try { return JSONNode.Wrap(JsonNode.Parse(aJSON)); }
            catch (System.Text.Json.JsonException) { return null; }
        }
    }

    public class JSONNode
    {
        JsonNode node; // null for a missing key, an index past the end, or a JSON null

        internal static JSONNode Wrap(JsonNode n) => n is JsonArray ? new JSONArray { node = n } : new JSONNode { node = n };

        public JSONNode this[string aKey] => Wrap((node as JsonObject)?[aKey]);
        public JSONNode this[int aIndex] => Wrap(node is JsonArray a && aIndex >= 0 && aIndex < a.Count ? a[aIndex] : null);
        public int Count => node is JsonArray a ? a.Count : node is JsonObject o ? o.Count : 0;

        string Value => node is JsonValue v && v.TryGetValue(out string s) ? s : node?.ToJsonString();
        double AsDouble => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
        public int AsInt => (int)AsDouble;
        public float AsFloat => (float)AsDouble;
        public JSONArray AsArray => this as JSONArray ?? new JSONArray();

        public IEnumerator GetEnumerator()
        {
            if (node is JsonArray a) foreach (var n in a) yield return Wrap(n);
        }

        public static implicit operator string(JSONNode d) => d?.Value;
        public static bool operator ==(JSONNode a, object b) => b == null ? a is null || a.node == null : ReferenceEquals(a, b);
        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => this == obj;
        public override int GetHashCode() => base.GetHashCode();
    }

    public class JSONArray : JSONNode { }
}
