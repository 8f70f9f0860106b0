// Stand-in for the Unity engine: AudioSource (the audio device prints what it plays).
using System.Globalization;
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) =>
            Host.Print("audio " + clip.path + " " + volume.ToString(CultureInfo.InvariantCulture));
    }
}
