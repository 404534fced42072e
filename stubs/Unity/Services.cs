// Stand-in for Unity's runtime services (Time, Debug, Application, Screen, Input, PlayerPrefs, Resources,
// SceneManager, coroutine yields, attributes): plain, not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Set by EngineHost.Frame.</summary>
    public static class Time
    {
        public static float time, deltaTime;
        public static int frameCount;
    }

    /// <summary>One line each to standard output.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);
        /// <summary>
        /// LogError prints the same plain line as Log in this stub, whereas Unity records it as an
        /// error entry with its stack trace.
        /// </summary>
        public static void LogError(object message) => Console.Out.WriteLine(message);
        /// <summary>The exception and its stack, without the stand-in's reflection frames.</summary>
        public static void LogException(Exception exception) =>
            Console.Out.WriteLine(string.Join("\n", exception.ToString().Split('\n')
                .Where(l => !l.Contains("at InvokeStub_") && !l.Contains("at System.Reflection.")).Select(l => l.TrimEnd('\r'))));
        /// <summary>
        /// Empty in this stub; in Unity it clears the developer console of a development build.
        /// </summary>
        public static void ClearDeveloperConsole() { }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25,
        Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
        Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40,
        ChineseTraditional = 41, Unknown = 42
    }

    public static class Application
    {
        public static RuntimePlatform platform => EngineHost.Platform;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        /// <summary>As a player's "&lt;folder&gt;/&lt;game&gt;_Data": its parent folder is the working directory.</summary>
        public static string dataPath => Path.Combine(Directory.GetCurrentDirectory(), "Game_Data");
        /// <summary>The folder "persistent" in the working directory.</summary>
        public static string persistentDataPath
        {
            get { string p = Path.Combine(Directory.GetCurrentDirectory(), "persistent"); Directory.CreateDirectory(p); return p; }
        }
        /// <summary>
        /// A settable field fixed at English in this stub; Unity's is a read-only property that
        /// reports the operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        /// <summary>Calls EngineHost.QuitRequested.</summary>
        public static void Quit() => EngineHost.QuitRequested?.Invoke();
        /// <summary>
        /// Does nothing in this stub; Unity opens the URL with the system's default handler, such
        /// as the web browser.
        /// </summary>
        public static void OpenURL(string url) { }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// Settable fields fixed at 1920 by 1080 in this stub; Unity's are read-only properties
        /// that report the real window or screen size.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
        public static int sleepTimeout = -2;
        /// <summary>
        /// Always the whole screen in this stub; Unity reports the area left clear of notches and
        /// rounded corners on devices that have them.
        /// </summary>
        public static Rect safeArea => new Rect(0, 0, width, height);
    }

    /// <summary>Keys come from EngineHost.PressKey; the mouse stays where it is put.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool GetKeyDown(KeyCode key) => EngineHost.keysDown.Contains(key);
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        KeypadEnter = 271, Menu = 319
    }

    // ------------------------------------------------------------------ coroutine yields
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int resumeFrame, eofFrame = -1;
        internal float resumeTime = -1;
        internal object waitFor;
    }

    /// <summary>Game time (Time.time).</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Done from the frame after it was made (a scene load is then under way).</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal int doneFrame;
        public bool isDone => Time.frameCount >= doneFrame;
    }

    // ------------------------------------------------------------------ PlayerPrefs
    /// <summary>Kept in the file EngineHost.PlayerPrefsPath, one "key TAB type TAB value" line each (escaped).</summary>
    public static class PlayerPrefs
    {
        static readonly object gate = new object();
        static Dictionary<string, object> values;
        static string loadedFrom;

        // Read again from the file when EngineHost.PlayerPrefsPath changes.
        static Dictionary<string, object> All()
        {
            string path = Path.GetFullPath(EngineHost.PlayerPrefsPath);
            if (values != null && loadedFrom == path) return values;
            values = new Dictionary<string, object>();
            loadedFrom = path;
            if (File.Exists(path))
                foreach (string line in File.ReadAllLines(path))
                {
                    string[] p = line.Split('\t');
                    if (p.Length < 3) continue;
                    string v = Uri.UnescapeDataString(p[2]);
                    values[Uri.UnescapeDataString(p[0])] = p[1] == "i" ? int.Parse(v, CultureInfo.InvariantCulture)
                        : p[1] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
                }
            return values;
        }

        static object Get(string key) { lock (gate) return All().TryGetValue(key, out object v) ? v : null; }
        /// <summary>
        /// Each set rewrites the file at once in this stub, whereas Unity keeps changes in memory
        /// until Save is called or the application quits.
        /// </summary>
        static void Set(string key, object value) { lock (gate) { All()[key] = value; Save(); } }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Get(key) is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key) is float f ? f : defaultValue;
        public static void DeleteAll() { lock (gate) { All().Clear(); Save(); } }
        public static void Save()
        {
            lock (gate)
            {
                var lines = All().Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t"
                    + Uri.EscapeDataString(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))).ToArray();
                File.WriteAllLines(loadedFrom, lines);
            }
        }
    }

    // ------------------------------------------------------------------ Resources
    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        public override string ToString() => text;
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));

        /// <summary>
        /// A TextAsset read from EngineHost.ResourcesRoot (path + .txt/.json/.bytes), a prefab built by EngineHost.Prefabs
        /// (else, asked as GameObject, a blank placeholder), a blank sprite, texture or clip; null when nothing fits.
        /// The same path gives the same asset. Prefabs are assets: their scripts do not run, their clones do.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type t = systemTypeInstance;
            string key = path + "|" + t.FullName;
            if (EngineHost.loaded.TryGetValue(key, out Object cached) && cached != null) return cached;
            Object r = null;
            if (t.IsAssignableFrom(typeof(TextAsset)))
                foreach (string ext in new[] { ".txt", ".json", ".bytes" })
                {
                    string f = Path.Combine(EngineHost.ResourcesRoot, path + ext);
                    if (File.Exists(f)) { r = new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileName(path) }; break; }
                }
            if (r == null && t.IsAssignableFrom(typeof(GameObject)))
            {
                EngineHost.buildingAsset++;
                try
                {
                    if (EngineHost.Prefabs.TryGetValue(path, out Func<GameObject> make)) r = make();
                    else if (t == typeof(GameObject))
                    {
                        EngineHost.Miss("Resources.Load(\"" + path + "\")");
                        r = new GameObject(Path.GetFileName(path));
                    }
                }
                finally { EngineHost.buildingAsset--; }
            }
            // Unity returns null when no asset of these types exists at the path; here a blank one
            // is made for any path.
            if (r == null && (t == typeof(Sprite) || t == typeof(Texture2D) || t == typeof(AudioClip)))
                r = (Object)Activator.CreateInstance(t, true);
            if (r == null) return null;
            r.name = Path.GetFileName(path);
            EngineHost.loaded[key] = r;
            return r;
        }
    }

    // ------------------------------------------------------------------ attributes
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    /// <summary>
    /// The type is ignored in this stub; Unity adds the required component to the object when this
    /// one is added.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>Loading is the host's: it gets the scene's name through EngineHost.SceneLoadRequested.</summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = EngineHost.ActiveScene };
        public static void LoadScene(string sceneName) => EngineHost.SceneLoadRequested?.Invoke(sceneName);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(EngineHost.BuildScenes[sceneBuildIndex]);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex);
            return new AsyncOperation { doneFrame = Time.frameCount + 1 };
        }
    }
}
