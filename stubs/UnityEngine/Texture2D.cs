// Stand-in for the Unity engine: Texture2D (RGBA bytes, top row first as in image files).
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        internal byte[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        internal Texture2D(int width, int height, byte[] rgba) : this(width, height) { pixels = rgba; }

        // y counts from the bottom, as in Unity
        public void SetPixel(int x, int y, Color c)
        {
            pixels ??= new byte[width * height * 4];
            int i = ((height - 1 - y) * width + x) * 4;
            pixels[i] = (byte)(Mathf.Clamp(c.r, 0f, 1f) * 255 + 0.5f);
            pixels[i + 1] = (byte)(Mathf.Clamp(c.g, 0f, 1f) * 255 + 0.5f);
            pixels[i + 2] = (byte)(Mathf.Clamp(c.b, 0f, 1f) * 255 + 0.5f);
            pixels[i + 3] = (byte)(Mathf.Clamp(c.a, 0f, 1f) * 255 + 0.5f);
        }

        public void Apply() { }
    }
}
