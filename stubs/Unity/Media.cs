// Stand-in for Unity's media and device pieces (textures, sprites, audio, particles, animator, camera, webcam, physics,
// screen capture, IMGUI events): plain, not the engine; no rendering, no sound; values set on them are kept.
// Texture2D.LoadImage decodes the picture with the NuGet package StbImageSharp.
using System;
using System.IO;
using System.Linq;
using StbImageSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width => 0;
        public virtual int height => 0;
    }

    /// <summary>Pixels kept in memory, row 0 at the bottom as in Unity; LoadImage decodes PNG and JPEG (StbImageSharp).</summary>
    public class Texture2D : Texture
    {
        Color[] pixels;
        int w, h;

        public Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) { Init(width, height); }

        void Init(int width, int height)
        {
            w = Math.Max(0, width); h = Math.Max(0, height);
            pixels = Enumerable.Repeat(Color.white, w * h).ToArray();
        }

        public override int width => w;
        public override int height => h;
        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void SetPixels(Color[] colors) { if (colors.Length == pixels.Length) pixels = (Color[])colors.Clone(); }
        public bool Reinitialize(int width, int height) { Init(width, height); return true; }
        public void Apply() { }

        /// <summary>False (texture unchanged) when the bytes are not a PNG or JPEG.</summary>
        public bool LoadImage(byte[] data)
        {
            bool pngOrJpeg = data != null && data.Length > 3 && ((data[0] == 0x89 && data[1] == 'P') || (data[0] == 0xFF && data[1] == 0xD8));
            if (!pngOrJpeg) return false;
            ImageResult img;
            try { img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            Init(img.Width, img.Height);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int at = ((h - 1 - y) * w + x) * 4;   // the image's first row is the top one
                    pixels[y * w + x] = new Color(img.Data[at] / 255f, img.Data[at + 1] / 255f, img.Data[at + 2] / 255f, img.Data[at + 3] / 255f);
                }
            return true;
        }

        public byte[] EncodeToPNG() => Png.Encode(w, h, pixels);
    }

    // A small PNG writer (RGBA, zlib), enough for EncodeToPNG of the stand-in's pixels.
    static class Png
    {
        public static byte[] Encode(int w, int h, Color[] px)
        {
            var raw = new MemoryStream();
            for (int y = h - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < w; x++)
                {
                    Color c = px[y * w + x];
                    foreach (float f in new[] { c.r, c.g, c.b, c.a })
                        raw.WriteByte((byte)Math.Round(Math.Clamp(f, 0f, 1f) * 255));
                }
            }
            var z = new MemoryStream();
            using (var zl = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Fastest, true))
                zl.Write(raw.ToArray());
            var o = new MemoryStream();
            o.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
            var ihdr = new byte[13];
            Be(ihdr, 0, w); Be(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(o, "IHDR", ihdr); Chunk(o, "IDAT", z.ToArray()); Chunk(o, "IEND", new byte[0]);
            return o.ToArray();
        }
        static void Be(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static void Chunk(Stream o, string type, byte[] data)
        {
            var head = new byte[4]; Be(head, 0, data.Length); o.Write(head);
            byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
            o.Write(t); o.Write(data);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in t.Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            Be(head, 0, (int)~crc); o.Write(head);
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Material(Shader shader) { if (shader == null) throw new ArgumentNullException(nameof(shader)); }
        public void SetTexture(string name, Texture value) { }
        public void SetFloat(string name, float value) { }
    }

    /// <summary>No screen here: nothing is captured.</summary>
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename) { }
    }

    /// <summary>IMGUI events: OnGUI is not run by the stand-in, so there is never a current event.</summary>
    public class Event
    {
        KeyCode key;
        public static Event current => null;
        public static Event KeyboardEvent(string key) => new Event { key = Enum.TryParse(key, true, out KeyCode k) ? k : KeyCode.None };
        public override bool Equals(object o) => o is Event e && e.key == key;
        public override int GetHashCode() => (int)key;
    }

    // ------------------------------------------------------------------ audio, particles, animator, text mesh
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    /// <summary>Silent: playing lasts the clip's length in game time.</summary>
    public class AudioSource : Behaviour
    {
        float playedAt = -1;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying => playedAt >= 0 && clip != null && Time.time < playedAt + clip.length;
        public void Play() => playedAt = Time.time;
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
        public void Stop(bool withChildren) => Stop();
    }

    public struct AnimatorClipInfo { }

    public class Animator : Behaviour
    {
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];
    }

    // ------------------------------------------------------------------ camera, physics, webcam, canvas
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        /// <summary>The first camera of the scene; a placeholder one when it has none.</summary>
        public static Camera main
        {
            get
            {
                if (EngineHost.FindOfType(typeof(Camera)).FirstOrDefault() is Camera c) return c;
                EngineHost.Miss("Camera.main");
                return new GameObject("Main Camera").AddComponent<Camera>();
            }
        }
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float aspect { get; set; } = (float)Screen.width / Screen.height;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = Color.black;
        public Rect pixelRect { get; set; } = new Rect(0, 0, Screen.width, Screen.height);
        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;
        /// <summary>Orthographic: screen pixels to world units around the camera's position.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = 2 * orthographicSize / Math.Max(1, Screen.height);
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, p.z);
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    }

    public struct WebCamDevice { }

    public class WebCamTexture : Texture
    {
        /// <summary>A mobile player has one camera (NativeCamera's, seeing nothing); this machine has none.</summary>
        public static WebCamDevice[] devices => new WebCamDevice[Application.isMobilePlatform ? 1 : 0];
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public class Canvas : Behaviour { }
}
