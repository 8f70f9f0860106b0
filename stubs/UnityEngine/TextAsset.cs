// Stand-in for the Unity engine: TextAsset.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; }
        internal TextAsset(string text, string name) { this.text = text; this.name = name; }
        public override string ToString() => text;
    }
}
