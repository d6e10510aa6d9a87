// Stand-in for UnityEngine's runtime services: Time (fixed 0.02 s frames), Input (keys the host
// presses), Screen (1280x800), Application, PlayerPrefs (kept in a file under the data folder),
// Resources (what the host registered), Debug (standard error), coroutine yields and AsyncOperation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Every frame counts as 0.02 s, where Unity measures the real frame time.
        /// </summary>
        public static float deltaTime { get { return 0.02f; } }
        /// <summary>
        /// Setting is ignored, unlike Unity, which stores the new step; the value stays 0.02.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } set { } }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        internal static void Advance() { time += deltaTime; frameCount++; }
        internal static void Reset() { time = 0; frameCount = 0; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> requested = new HashSet<KeyCode>();
        static HashSet<KeyCode> current = new HashSet<KeyCode>();
        static HashSet<KeyCode> previous = new HashSet<KeyCode>();
        static readonly Dictionary<string, KeyCode> names = new Dictionary<string, KeyCode>
        {
            { "escape", KeyCode.Escape }, { "space", KeyCode.Space }, { "return", KeyCode.Return },
            { "enter", KeyCode.Return }, { "tab", KeyCode.Tab }, { "backspace", KeyCode.Backspace },
            { "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "left", KeyCode.LeftArrow },
            { "right", KeyCode.RightArrow }, { "left shift", KeyCode.LeftShift }, { "right shift", KeyCode.RightShift },
        };

        internal static KeyCode Parse(string name)
        {
            string n = name.ToLowerInvariant();
            if (names.TryGetValue(n, out KeyCode k)) return k;
            if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return (KeyCode)n[0];
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            if (Enum.TryParse(name, true, out k)) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        internal static void Set(KeyCode key, bool down) { if (down) requested.Add(key); else requested.Remove(key); }
        internal static void NextFrame() { previous = current; current = new HashSet<KeyCode>(requested); }
        internal static void Reset() { requested.Clear(); current.Clear(); previous.Clear(); }

        public static bool GetKey(KeyCode key) { return current.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return current.Contains(key) && !previous.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !current.Contains(key) && previous.Contains(key); }
        public static bool GetKey(string name) { return GetKey(Parse(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(Parse(name)); }
        public static bool anyKey { get { return current.Count > 0; } }

        /// <summary>The keyboard's default axes: Horizontal (A/D, arrows), Vertical (W/S, arrows).</summary>
        public static float GetAxis(string axis)
        {
            if (axis == "Horizontal") return Axis(KeyCode.LeftArrow, KeyCode.A, KeyCode.RightArrow, KeyCode.D);
            if (axis == "Vertical") return Axis(KeyCode.DownArrow, KeyCode.S, KeyCode.UpArrow, KeyCode.W);
            throw new ArgumentException("Input Axis " + axis + " is not setup.");
        }
        static float Axis(KeyCode neg1, KeyCode neg2, KeyCode pos1, KeyCode pos2)
        {
            // Answers only -1, 0 or 1 at once, like Unity's GetAxisRaw, while Unity's GetAxis
            // eases toward these; with a left and a right key both held, 1 - 1 gives 0.
            return (GetKey(pos1) || GetKey(pos2) ? 1f : 0f) - (GetKey(neg1) || GetKey(neg2) ? 1f : 0f);
        }
    }

    public struct Resolution { public int width; public int height; public int refreshRate; }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 800; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Resolution currentResolution { get { return new Resolution { width = 1280, height = 800, refreshRate = 60 }; } }
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; }
        public static void Quit() { Host.RequestQuit(); }
        public static void OpenURL(string url) { Host.OpenURL(url); }
        public static void LoadLevel(string name) { Host.RequestLoad(name, false, false); }
        public static void LoadLevelAdditive(string name) { Host.RequestLoad(name, true, false); }
        public static AsyncOperation LoadLevelAsync(string name) { return Host.RequestLoad(name, false, true); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Host.RequestLoad(name, true, true); }
    }

    /// <summary>Kept in memory and written to PlayerPrefs.txt in the data folder on Save (and on quit).</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath { get { return Application.persistentDataPath == null ? null : Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                string file = FilePath;
                if (file == null || !File.Exists(file)) return values;
                foreach (string line in File.ReadAllLines(file))
                {
                    string[] part = line.Split('\t');
                    if (part.Length != 3) continue;
                    string key = Encoding.UTF8.GetString(Convert.FromBase64String(part[1]));
                    string text = Encoding.UTF8.GetString(Convert.FromBase64String(part[2]));
                    if (part[0] == "i") values[key] = int.Parse(text);
                    else if (part[0] == "f") values[key] = float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                    else values[key] = text;
                }
                return values;
            }
        }

        internal static void Reload() { values = null; }

        public static void Save()
        {
            string file = FilePath;
            if (file == null) return;
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                string kind = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string text = kv.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString();
                sb.Append(kind).Append('\t').Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(kv.Key)))
                  .Append('\t').Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(text))).Append('\n');
            }
            File.WriteAllText(file, sb.ToString());
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Host.GetResources(path).FirstOrDefault(); }
        public static T Load<T>(string path) where T : Object { return Host.GetResources(path).OfType<T>().FirstOrDefault(); }
        public static T[] LoadAll<T>(string path) where T : Object { return Host.GetResources(path).OfType<T>().ToArray(); }
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard error rather than to the Unity console; LogError and LogException
        /// only prefix the text.
        /// </summary>
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
        /// <summary>
        /// Debug lines are not drawn.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal System.Collections.IEnumerator routine;
        internal object wait;
        internal int frame;
        internal float until;
        internal bool done;
    }

    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
