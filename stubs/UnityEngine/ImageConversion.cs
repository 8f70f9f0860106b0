// Stand-in for the Unity engine: ImageConversion.
using System.IO;
using StbImageWriteSharp;
namespace UnityEngine
{
    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            var stream = new MemoryStream();
            new ImageWriter().WritePng(tex.pixels ?? new byte[tex.width * tex.height * 4], tex.width, tex.height, ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }
    }
}
