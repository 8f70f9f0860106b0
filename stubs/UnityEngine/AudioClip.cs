// Stand-in for the Unity engine: AudioClip (keeps its Resources path instead of samples).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal string path;
        internal AudioClip(string path) { this.path = path; name = System.IO.Path.GetFileName(path); }
        public bool LoadAudioData() => true;
    }
}
