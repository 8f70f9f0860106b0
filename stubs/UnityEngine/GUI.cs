// Stand-in for the Unity engine: GUI (immediate-mode drawing; nothing is drawn).
namespace UnityEngine
{
    public class GUI
    {
        public static void DrawTexture(Rect position, Texture image) { }
    }
}
