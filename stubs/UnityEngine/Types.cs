// Stand-in for Unity's value types, maths, logging, application and asset classes (Vector2/3,
// Color, Mathf, Random, Debug, Application, Resources, Material, Texture2D and the attributes).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public float sqrMagnitude { get { return x * x + y * y; } }

        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        public static float Distance(Vector3 a, Vector3 b)
        {
            var d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public static Quaternion identity { get { return new Quaternion { w = 1 }; } }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0); } }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
        public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = new GradientColorKey[0];

        public Color Evaluate(float time)
        {
            var keys = colorKeys.OrderBy(k => k.time).ToArray();
            if (time <= keys[0].time) return keys[0].color;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    return Color.Lerp(keys[i - 1].color, keys[i].color, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
                }
            }
            return keys[keys.Length - 1].color;
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static float Clamp(float value, float min, float max) { return Math.Max(min, Math.Min(max, value)); }
        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed) { random = new System.Random(seed); }

        /// <summary>The integer form excludes max, the float form includes it.</summary>
        public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    public static class Debug
    {
        /// <summary>
        /// Output goes to the process's standard error instead of Unity's console, and warnings and
        /// errors are marked only by a text prefix.
        /// </summary>
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
    }

    public enum SystemLanguage { English, Korean }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>PERSISTENT_DATA_PATH, else a folder in the user's data.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "six");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Read from LANG: "ko…" is Korean, anything else English.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                var lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                return lang.StartsWith("ko") ? SystemLanguage.Korean : SystemLanguage.English;
            }
        }

        /// <summary>
        /// Only raises quitting. Unlike Unity's Quit, which ends the player, the process keeps
        /// running.
        /// </summary>
        public static void Quit() { quitting?.Invoke(); }
    }

    public static class Screen
    {
        /// <summary>
        /// Always 720 by 1280, whereas Unity reports the real screen or window size.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }

    public class ExecuteInEditMode : Attribute { }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class AudioClip : Object { }

    public static class Resources
    {
        /// <summary>Reads the file of that name under the program's Resources folder.</summary>
        public static T Load<T>(string path) where T : Object
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            var file = Directory.Exists(folder)
                ? Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == path)
                : null;
            if (file == null) return null;
            // Any type other than TextAsset gives an empty AudioClip, whereas Unity loads an asset
            // of the requested type from the built resources.
            Object asset = typeof(T) == typeof(TextAsset) ? new TextAsset { text = File.ReadAllText(file) } : new AudioClip();
            asset.name = path;
            return asset as T;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material() { }
        public Material(Material source) { colors = new Dictionary<string, Color>(source.colors); name = source.name; }

        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { return colors.TryGetValue(name, out var c) ? c : default(Color); }
    }

    public enum TextureFormat { RGB24 }

    public class Texture2D : Object
    {
        readonly int width, height;
        readonly byte[] pixels;

        /// <summary>
        /// The format and mipChain arguments are ignored: the buffer always holds three bytes per
        /// pixel with no mipmaps, whereas Unity uses the given format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 3];
        }

        /// <summary>There is no renderer: the screen read is blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            Array.Clear(pixels, 0, pixels.Length);
        }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++)
            {
                raw.WriteByte(0);
                raw.Write(pixels, y * width * 3, width * 3);
            }
            var data = new MemoryStream();
            using (var zlib = new ZLibStream(data, CompressionLevel.Optimal, true)) raw.WriteTo(zlib);

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new byte[13];
            BigEndian(header, 0, width);
            BigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 2;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", data.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var number = new byte[4];
            BigEndian(number, 0, data.Length);
            png.Write(number, 0, 4);
            png.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            BigEndian(number, 0, (int)~crc);
            png.Write(number, 0, 4);
        }

        static void BigEndian(byte[] buffer, int offset, int value)
        {
            for (int i = 0; i < 4; i++) buffer[offset + i] = (byte)(value >> (24 - 8 * i));
        }
    }
}
