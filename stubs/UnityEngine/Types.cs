// Stand-in for Unity's UnityEngine value types, assets, input, player settings and web requests
// (not the real engine): only the members the Memoryer scripts call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        /// <summary>
        /// Numbers print in their shortest invariant form, so (1, 2.5) rather than Unity's fixed
        /// decimal places such as (1.0, 2.5).
        /// </summary>
        public override string ToString() { return FormattableString.Invariant($"({x}, {y})"); }
    }

    /// <summary>
    /// No ToString override here, so a Vector3 prints as its type name; Unity prints its three
    /// coordinates.
    /// </summary>
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0); } }
        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color green { get { return new Color(0, 1, 0); } }
        public static Color blue { get { return new Color(0, 0, 1); } }
        public static Color yellow { get { return new Color(1, 0.92f, 0.016f); } }
        public static implicit operator Color32(Color c)
        {
            Func<float, byte> b = v => (byte)Math.Round(Mathf.Clamp(v, 0, 1) * 255);
            return new Color32(b(c.r), b(c.g), b(c.b), b(c.a));
        }
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180);
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    public static class Time
    {
        public static float time { get { return Engine.Time; } }
    }

    public struct Resolution { public int width, height; }

    public static class Screen
    {
        /// <summary>
        /// The screen is always 1280 by 720 and SetResolution does nothing, whereas Unity reports
        /// the real display and changes the window size.
        /// </summary>
        public static Resolution currentResolution { get { return new Resolution { width = 1280, height = 720 }; } }
        public static Resolution[] resolutions { get { return new[] { currentResolution }; } }
        public static void SetResolution(int width, int height, bool fullscreen) { }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class Application
    {
        public static bool isEditor { get { return false; } }
        public static void LoadLevel(string name) { Engine.LoadScene(name); }
        public static void Quit() { Engine.Quit(); }
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow
    }

    public static class Input
    {
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static bool typed, mouseHeld;
        public static string inputString = "";
        public static Vector3 mousePosition;
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        /// <summary>
        /// Keys are cleared at the end of each frame, so anyKey is true only in the frame a key is
        /// pressed or text typed, the same as anyKeyDown; Unity's anyKey stays true while a key or
        /// mouse button is held.
        /// </summary>
        public static bool anyKey { get { return down.Count > 0 || typed; } }
        public static bool anyKeyDown { get { return anyKey; } }
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        internal static void EndFrame() { down.Clear(); typed = false; inputString = ""; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }

    // Kept in a file in the user's settings folder (outside the project), written at each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string FilePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Memoryer", "PlayerPrefs.txt"); }
        }
        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs == null)
                    prefs = File.Exists(FilePath) ? File.ReadAllLines(FilePath).Select(l => l.Split('\t'))
                        .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1])) : new Dictionary<string, string>();
                return prefs;
            }
        }
        static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, Prefs.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static string GetString(string key) { string v; return Prefs.TryGetValue(key, out v) ? v : ""; }
        public static void SetString(string key, string value) { Prefs[key] = value; Save(); }
        public static void DeleteAll() { Prefs.Clear(); Save(); }
    }

    // Art is a blank placeholder named after its path.
    public class Sprite : Object
    {
        public Rect textureRect;
        internal Texture2D texture;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { name = texture.name, textureRect = rect, texture = texture };
        }
    }

    public enum TextureFormat { RGBA32 = 4 }

    public class Texture2D : Object
    {
        public int width, height;
        Color[] pixels;
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipmap = false)
        {
            this.width = width; this.height = height; pixels = new Color[width * height];
        }
        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        internal int Dark { get { return pixels.Count(p => p.a > 0 && p.r + p.g + p.b < 1.5f); } }
        public void Apply() { }
    }

    public class AudioClip : Object { }
    public class RuntimeAnimatorController : Object { }

    public class TextAsset : Object
    {
        public byte[] bytes;
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying;
        /// <summary>
        /// Playing never stops on its own here, so isPlaying stays true until Stop; in Unity it
        /// turns false once the clip has played to its end.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
    }

    public struct AnimatorStateInfo { }

    public class StateMachineBehaviour
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public string state;
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public void Play(string stateName)
        {
            state = stateName;
            // The state is set and every listed behaviour gets OnStateEnter at once, whichever
            // state it belongs to; Unity calls only the behaviours on the entered state, when the
            // transition happens.
            foreach (var b in behaviours.ToList()) b.OnStateEnter(this, new AnimatorStateInfo(), 0);
        }
    }

    public static class Resources
    {
        static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            string file = Path.Combine(Folder, path);
            if (type == typeof(TextAsset))
                return File.Exists(file + ".txt") ? new TextAsset { name = path, bytes = File.ReadAllBytes(file + ".txt") } : null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject go;
                if (!prefabs.TryGetValue(path, out go))
                {
                    if (!File.Exists(file + ".prefab")) return null;
                    prefabs[path] = go = Engine.BuildPrefab(file + ".prefab", true);
                }
                return type == typeof(GameObject) ? go : go.GetComponent(type);
            }
            // Any other asset type gives a new blank asset named after the path even when no file
            // exists there; Unity returns null for a path with no asset.
            var asset = (Object)Activator.CreateInstance(type);
            asset.name = path;
            return asset;
        }
    }

    public class WWWForm
    {
        internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    // The request is made when the WWW is created; a coroutine that yields it goes on in the next frame.
    public class WWW : YieldInstruction
    {
        static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        public string url, error;
        public byte[] bytes = new byte[0];

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            try
            {
                var response = form == null ? client.GetAsync(url).Result
                    : client.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
                bytes = response.Content.ReadAsByteArrayAsync().Result;
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = (e.InnerException ?? e).Message;
            }
        }

        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        /// <summary>
        /// The texture is always a blank 8 by 8 image whatever was downloaded; Unity decodes the
        /// downloaded image data.
        /// </summary>
        public Texture2D texture { get { return new Texture2D(8, 8) { name = url }; } }
        public AudioClip GetAudioClip() { return error == null ? new AudioClip { name = url } : null; }
        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
    }
}
