// Stand-in for the Unity engine API used by the game's scripts (time, application, screen, input, prefs, resources, logs); not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;

namespace UnityEngine
{
    // Time runs on a fixed simulated step of 1/30 s, scaled by timeScale.
    public static class Time
    {
        internal static double t, levelStart, real;
        static float dt;
        public static float timeScale = 1f;
        public static float deltaTime { get { return dt; } }
        public static float time { get { return (float)t; } }
        public static int frameCount { get; private set; }
        public static float timeSinceLevelLoad { get { return (float)(t - levelStart); } }
        // Unscaled simulated time.
        public static float realtimeSinceStartup { get { return (float)real; } }
        /// <summary>
        /// Each frame here lasts exactly Engine.Step scaled by timeScale, unlike Unity, whose
        /// deltaTime follows the real length of each frame; with timeScale 0, deltaTime stays 0
        /// while realtimeSinceStartup still grows by one step a frame.
        /// </summary>
        internal static void Advance() { frameCount++; dt = Engine.Step * timeScale; t += dt; real += Engine.Step; }
        internal static void Reset() { t = levelStart = real = 0; dt = 0; frameCount = 0; timeScale = 1f; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, Unknown
    }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    // The game runs as in the editor on a desktop.
    public static class Application
    {
        static string data, persistent;
        internal static string level = "";

        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsEditor; } }
        public static bool isEditor { get { return true; } }
        public static string loadedLevelName { get { return level; } }
        public static ThreadPriority backgroundLoadingPriority = ThreadPriority.BelowNormal;

        /// <summary>The game's data folder (settable; default: the program's folder).</summary>
        public static string dataPath
        {
            get { return data ?? AppContext.BaseDirectory.TrimEnd('/', '\\'); }
            set { data = value; }
        }
        /// <summary>The writable folder (settable; default under the user's local data folder); it exists when read.</summary>
        public static string persistentDataPath
        {
            get
            {
                string p = persistent ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-standin", "persistent");
                Directory.CreateDirectory(p);
                return p;
            }
            set { persistent = value; }
        }
        // The language of the machine, as its culture names it.
        public static SystemLanguage systemLanguage
        {
            get
            {
                SystemLanguage l;
                string n = CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0];
                // A culture whose English name does not begin with a member name gives English
                // here, where Unity reports Unknown; a culture named "Chinese (Simplified,
                // China)", for example, is cut to "Chinese" and parses to Chinese.
                return Enum.TryParse(n, out l) ? l : SystemLanguage.English;
            }
        }
        public static NetworkReachability internetReachability
        {
            get { return NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }
        public static void LoadLevel(string name) { Engine.QueueLevel(name, false); }
        public static void LoadLevelAdditive(string name) { Engine.QueueLevel(name, true); }
        /// <summary>
        /// OpenURL only prints the address here, while Unity opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) { Engine.Print("url", url); }
        public static void Quit() { Engine.Print("quit", "Application.Quit"); }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }
    public struct Resolution { public int width, height; }

    public static class Screen
    {
        internal const int w = 960, h = 640;
        /// <summary>
        /// The screen is always 960 by 640 here, while Unity reports the size of the real window or
        /// display.
        /// </summary>
        public static int width { get { return w; } }
        public static int height { get { return h; } }
        public static Resolution currentResolution { get { return new Resolution { width = w, height = h }; } }
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None = 0, Escape = 27 }
    public struct Touch
    {
        public int fingerId;
        public TouchPhase phase;
        public Vector2 position;
    }

    // Input reads what the start set through Engine.Touch / Engine.PressKey for one frame; touches drive the mouse.
    public static class Input
    {
        internal static readonly List<Touch> pendingTouches = new List<Touch>();
        internal static HashSet<string> pendingKeys = new HashSet<string>();
        static HashSet<string> down = new HashSet<string>(), up = new HashSet<string>();
        static Touch[] now = new Touch[0];
        static Vector3 mouse;
        static bool mouseDown, mouseHeld;

        internal static void Begin()
        {
            now = pendingTouches.ToArray();
            pendingTouches.Clear();
            up = down;
            down = pendingKeys;
            pendingKeys = new HashSet<string>();
            mouseDown = mouseHeld = false;
            foreach (Touch t in now)
            {
                mouse = t.position;
                mouseDown |= t.phase == TouchPhase.Began;
                mouseHeld |= t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled;
            }
        }
        internal static void Reset()
        {
            pendingTouches.Clear(); pendingKeys.Clear(); down.Clear(); up.Clear();
            now = new Touch[0]; mouse = Vector3.zero; mouseDown = mouseHeld = false;
        }

        public static Vector3 mousePosition { get { return mouse; } }
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static int touchCount { get { return now.Length; } }
        public static Touch[] touches { get { return (Touch[])now.Clone(); } }
        public static bool GetKeyDown(KeyCode key) { return GetKeyDown(key.ToString()); }
        public static bool GetKeyDown(string name) { return down.Contains(name.ToLowerInvariant()); }
        public static bool GetKeyUp(string name) { return up.Contains(name.ToLowerInvariant()); }
    }

    // Kept in memory and in a file beside persistentDataPath (the game clears that folder at launch;
    // Unity keeps its prefs outside it too).
    public static class PlayerPrefs
    {
        static Dictionary<string, int> ints;
        static string FilePath { get { return Application.persistentDataPath.TrimEnd('/', '\\') + ".playerprefs"; } }

        static Dictionary<string, int> Values()
        {
            if (ints != null) return ints;
            ints = new Dictionary<string, int>();
            if (File.Exists(FilePath))
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    int tab = line.LastIndexOf('\t');
                    if (tab > 0) ints[line.Substring(0, tab)] = int.Parse(line.Substring(tab + 1), CultureInfo.InvariantCulture);
                }
            return ints;
        }
        public static void SetInt(string key, int value)
        {
            Values()[key] = value;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, int> kv in ints) lines.Add(kv.Key + "\t" + kv.Value.ToString(CultureInfo.InvariantCulture));
            File.WriteAllLines(FilePath, lines);
        }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { int v; return Values().TryGetValue(key, out v) ? v : defaultValue; }
        internal static void Reset() { ints = null; }
    }

    public class TextAsset : Object
    {
        internal byte[] data;
        public byte[] bytes { get { return data; } }
    }

    public static class Resources
    {
        static readonly string[] textTypes = { ".txt", ".xml", ".bytes", ".json", ".csv", ".html", ".htm", ".yaml" };

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        // What the start registered, else a text file under Engine.ResourcesFolder as a TextAsset.
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o;
            if (!Engine.resources.TryGetValue(path, out o) || !o) o = LoadFile(path);
            return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
        }
        static Object LoadFile(string path)
        {
            if (Engine.ResourcesFolder == null) return null;
            string dir = Path.Combine(Engine.ResourcesFolder, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            foreach (string f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
                if (Array.IndexOf(textTypes, Path.GetExtension(f).ToLowerInvariant()) >= 0)
                    return new TextAsset { name = Path.GetFileName(path), data = File.ReadAllBytes(f) };
            return null;
        }
        public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.FindAll(type, true); }
        // Assets here are ordinary managed objects: the garbage collector frees what nothing references.
        public static void UnloadUnusedAssets() { GC.Collect(); }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
        public static void Log(object message) { Engine.Print("log", Text(message)); }
        public static void LogWarning(object message) { Engine.Print("warning", Text(message)); }
        public static void LogError(object message) { Engine.Print("error", Text(message)); }
        // Scene-view lines: there is no renderer, so nothing is drawn.
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class SystemInfo
    {
        public static string graphicsDeviceName { get { return "Stand-in renderer (draws nothing)"; } }
        public static string graphicsDeviceVersion { get { return "OpenGL ES 2.0 stand-in"; } }
    }

    public enum iPhoneMovieControlMode { Full, Minimal, CancelOnTouch, Hidden }
    public enum iPhoneMovieScalingMode { None, AspectFit, AspectFill, Fill }
    public static class iPhoneUtils
    {
        // No movie player: the request is printed.
        public static void PlayMovie(string path, Color bgColor, iPhoneMovieControlMode controlMode, iPhoneMovieScalingMode scalingMode)
        {
            Engine.Print("movie", path);
        }
    }

    // There is no Java VM on this platform, as in the editor.
    public class AndroidJavaObject : IDisposable
    {
        internal AndroidJavaObject(string className) { throw new PlatformNotSupportedException("AndroidJavaObject " + className + ": no Java VM here"); }
        public T Call<T>(string methodName) { throw new PlatformNotSupportedException("no Java VM here"); }
        public void Dispose() { GC.SuppressFinalize(this); }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
        public T GetStatic<T>(string fieldName) { throw new PlatformNotSupportedException("no Java VM here"); }
    }
}
