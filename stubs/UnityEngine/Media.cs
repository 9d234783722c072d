// Stand-in of the Unity engine (not Unity's code): textures and sprites as plain data, fonts, audio
// clips with their samples (no sound), cameras, the screen, input set by the host or a test, and the
// device APIs (Android bridge, microphone, battery) as plain stand-ins that record what they are asked
// and answer nothing of their own.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Textures, audio, camera, screen and device calls keep only data in memory; where a member
    /// differs from Unity in what it returns or does, that is noted on it.
    /// </summary>
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point }
    public enum TextureWrapMode { Clamp = 1 }
    public enum CameraClearFlags { Depth = 3, Nothing = 4 }
    public enum BatteryStatus { Unknown, Charging, Discharging, Full = 4 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    /// <summary>Pixels kept as Color32; LoadImage reads the size of a PNG or JPEG (its pixels stay blank).</summary>
    public class Texture2D : Texture
    {
        Color32[] pixels;
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; this.format = format;
            pixels = new Color32[width * height];
        }
        /// <summary>The bytes that LoadImage was given, as they came.</summary>
        public byte[] rawBytes { get; private set; }

        public bool LoadImage(byte[] data)
        {
            // Bad data leaves a blank 8 by 8 texture, where Unity fills it with a small
            // placeholder image.
            if (!TryReadSize(data, out int w, out int h)) { Resize(8, 8); return false; }
            Resize(w, h);
            rawBytes = data;
            return true;
        }
        public static bool TryReadSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            if (d[0] == 0xFF && d[1] == 0xD8)
            {
                for (int i = 2; i + 9 < d.Length;)
                {
                    if (d[i] != 0xFF) return false;
                    int marker = d[i + 1], len = d[i + 2] << 8 | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = d[i + 5] << 8 | d[i + 6];
                        w = d[i + 7] << 8 | d[i + 8];
                        return true;
                    }
                    i += 2 + len;
                }
            }
            // GIF sizes are accepted here, though Unity's LoadImage reads only PNG and JPEG.
            if (d[0] == 'G' && d[1] == 'I' && d[2] == 'F') { w = d[6] | d[7] << 8; h = d[8] | d[9] << 8; return true; }
            return false;
        }
        bool Resize(int w, int h) { width = w; height = h; pixels = new Color32[w * h]; return true; }
        public Color[] GetPixels(int x, int y, int w, int h)
        {
            var r = new Color[w * h];
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) r[j * w + i] = pixels[(y + j) * width + x + i];
            return r;
        }
        public void SetPixels(Color[] colors) { for (int i = 0; i < pixels.Length && i < colors.Length; i++) pixels[i] = colors[i]; }
        public void SetPixels32(Color32[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
        public void Apply() { }
        /// <summary>
        /// Leaves the pixels unchanged, unlike Unity, which copies them from the active render
        /// target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        /// <summary>
        /// Returns PNG bytes, not a JPEG as Unity does.
        /// </summary>
        public byte[] EncodeToJPG() => EncodeToPNG();

        /// <summary>A real PNG of the pixels (RGBA, 8 bits, no filter).</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++) { var p = pixels[y * width + x]; raw.Write(new[] { p.r, p.g, p.b, p.a }); }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var ihdr = new byte[13];
            Put(ihdr, 0, (uint)width); Put(ihdr, 4, (uint)height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void Put(byte[] b, int i, uint v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            Put(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head);
            s.Write(data);
            uint crc = 0xFFFFFFFF;
            foreach (var b in head.Skip(4).Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var c = new byte[4];
            Put(c, 0, ~crc);
            s.Write(c);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
        /// <summary>A blank sprite of the given size: the placeholder of missing art.</summary>
        public static Sprite Blank(string name, int width, int height)
        {
            var s = Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
            s.name = name;
            s.texture.name = name;
            return s;
        }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source?.shader; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
    }
    /// <summary>
    /// Always gives a new shader, even for a name that exists nowhere; Unity returns null for a
    /// shader it cannot find.
    /// </summary>
    public class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; }
    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public Material material { get; set; }
        /// <summary>
        /// Fixed at true, whatever font it is.
        /// </summary>
        public bool dynamic => true;
    }
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
        /// <summary>
        /// The getter hands back the shared material itself, unlike Unity, which gives the renderer
        /// its own copy on first access, so edits here reach every user of that material.
        /// </summary>
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
    }
    public class MeshRenderer : Renderer { }
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
        public Color color { get; set; } = Color.white;
    }
    public enum TextAlignment { Left, Center, Right }
    public class Rigidbody : Component
    {
        public bool freezeRotation { get; set; }
    }

    public sealed class AudioClip : Object
    {
        float[] data;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency == 0 ? 0 : (float)samples / frequency;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        public bool GetData(float[] target, int offsetSamples)
        {
            Array.Copy(data, offsetSamples * channels, target, 0, Math.Min(target.Length, data.Length - offsetSamples * channels));
            return true;
        }
        public bool SetData(float[] source, int offsetSamples)
        {
            Array.Copy(source, 0, data, offsetSamples * channels, Math.Min(source.Length, data.Length - offsetSamples * channels));
            return true;
        }
    }

    /// <summary>Plays nothing: it keeps its clip and counts the clip's length down with the frames.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float time { get; set; }
        public bool isPlaying => playing && (loop || time < (clip?.length ?? 0));
        bool playing;
        public void Play() { playing = clip != null; time = 0; }
        public void Stop() { playing = false; time = 0; }
        /// <summary>
        /// Time grows by the frame time whatever the pitch, and keeps growing past the clip's end
        /// when looping, where Unity scales playback by pitch and wraps time back to the start.
        /// </summary>
        internal override void EngineUpdate() { if (playing) time += Time.deltaTime; }
    }
    public class AudioListener : Behaviour { public static float volume { get; set; } = 1f; }
    public class GUILayer : Behaviour { }
    /// <summary>The built-in layers by name.</summary>
    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        /// <summary>
        /// Layers added in a project's settings give -1 here, unlike Unity.
        /// </summary>
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Falls back to any camera when none is tagged MainCamera, where Unity returns null.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")) ?? FindObjectOfType<Camera>();
        public CameraClearFlags clearFlags { get; set; }
        public bool orthographic { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
    }

    public static class Screen
    {
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
    }

    /// <summary>Input as the host or a test sets it; the pressed and released flags last one frame.</summary>
    public class Input
    {
        static readonly bool[] held = new bool[3], up = new bool[3];
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition { get; set; }
        public static bool GetMouseButtonUp(int button) => up[button];
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;

        public static void SetMouseButton(int button, bool pressed, Vector2 position)
        {
            mousePosition = position;
            if (!pressed && held[button]) up[button] = true;
            held[button] = pressed;
        }
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++) up[i] = false;
        }
    }

    public static class SystemInfo
    {
        public static float batteryLevel { get; set; } = 1f;
        public static BatteryStatus batteryStatus { get; set; } = BatteryStatus.Full;
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        public static float value => (float)rng.NextDouble();
    }

    /// <summary>The clip it hands out holds the samples that the host or a test gives with Feed, and the
    /// position counts the samples fed.</summary>
    public static class Microphone
    {
        static AudioClip clip;
        static int position;
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            position = 0;
            return clip;
        }
        public static void End(string deviceName) { clip = null; }
        public static bool IsRecording(string deviceName) => clip != null;
        public static int GetPosition(string deviceName) => position;
        /// <summary>The frequency of the clip being recorded (0 when none).</summary>
        public static int Frequency => clip?.frequency ?? 0;
        public static void Feed(float[] samples)
        {
            if (clip == null) return;
            clip.SetData(samples, position);
            // Position stops at the clip's last sample and the loop argument is ignored, where
            // Unity's looping recording wraps the position back to zero.
            position = Math.Min(clip.samples, position + samples.Length);
        }
    }

    /// <summary>Android's Java bridge: records (and logs) every call it is asked to make and answers with
    /// defaults; a static field reads back what was set on it (by the code, the host or a test).</summary>
    public class AndroidJavaObject : IDisposable
    {
        public static List<string> Calls { get; } = new List<string>();
        public static Dictionary<string, object> Statics { get; } = new Dictionary<string, object>();
        public readonly string className;
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Record("new", args);
        }
        protected void Record(string member, object[] args)
        {
            Calls.Add(className + "." + member + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a?.ToString() ?? "null")) + ")");
            Debug.Log("Android " + Calls[Calls.Count - 1]);
        }
        public void Call(string methodName, params object[] args) => Record(methodName, args);
        public T Call<T>(string methodName, params object[] args) { Record(methodName, args); return Default<T>(); }
        public void CallStatic(string methodName, params object[] args) => Record(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) { Record(methodName, args); return Default<T>(); }
        public T Get<T>(string fieldName) { Record("get " + fieldName, null); return Default<T>(); }
        public T GetStatic<T>(string fieldName) { Record("get " + fieldName, null); return Statics.TryGetValue(className + "." + fieldName, out var v) && v is T t ? t : Default<T>(); }
        public void Set<T>(string fieldName, T value) => Record("set " + fieldName, new object[] { value });
        public void SetStatic<T>(string fieldName, T value) { Record("set " + fieldName, new object[] { value }); Statics[className + "." + fieldName] = value; }
        static T Default<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default;
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    /// <summary>Public fields to and from JSON, handed on to System.Text.Json.</summary>
    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json also reads and writes public properties and skips private fields marked
        /// SerializeField, unlike Unity, which handles serialized fields only.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
        public static object FromJson(string json, Type type) => JsonSerializer.Deserialize(json, type, options);
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Loads no scene; kept so that the program's `using UnityEngine.SceneManagement` resolves.</summary>
    public static class SceneManager { }
}
