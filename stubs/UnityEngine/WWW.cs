// Stand-in for the Unity engine: WWW (file:// read at once, http(s) through HttpClient in the background).
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using StbImageSharp;
namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient Client = new HttpClient();
        volatile bool done;
        Texture2D tex;
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public bool isDone => done;

        public WWW(string url)
        {
            if (url.StartsWith("file://")) { Fetch(() => File.ReadAllBytes(url.Substring(7))); return; }
            Task.Run(() => Fetch(() => Client.GetByteArrayAsync(url).GetAwaiter().GetResult()));
        }

        void Fetch(Func<byte[]> read)
        {
            try { bytes = read(); }
            catch (Exception e) { error = e.Message; }
            done = true;
        }

        public Texture2D texture
        {
            get
            {
                // The texture is decoded once and the same object is returned on every read, while
                // Unity's WWW makes a new Texture2D on each access.
                if (tex == null && bytes != null)
                {
                    var img = ImageResult.FromMemory(bytes, ColorComponents.RedGreenBlueAlpha);
                    tex = new Texture2D(img.Width, img.Height, img.Data);
                }
                return tex;
            }
        }
    }
}
