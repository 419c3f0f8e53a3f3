// Stand-in for the engine's static services: Time, Application, Debug, PlayerPrefs (kept in a file),
// Screen, QualitySettings, Input, the immediate-mode GUI (draws nothing; a button is true only when the
// host or a test pressed its label) and Gizmos.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        /// <summary>
        /// Returns Time.time rather than wall-clock time. In Unity this counts real seconds since
        /// startup and ignores timeScale.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
        public static int frameCount { get { return Runtime.frame; } }
    }

    public static class Application
    {
        public static string dataPath { get; internal set; } = AppContext.BaseDirectory;
        public static string loadedLevelName { get; internal set; } = "";
        public static int loadedLevel { get; internal set; } = -1;
        public static bool isPlaying { get { return true; } }
        internal static bool quitRequested;
        public static void LoadLevel(string name) { Runtime.pendingLevel = name; }
        public static void LoadLevel(int index) { LoadLevel(Runtime.levelOrder[index]); }
        public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception e) { Runtime.LogException(e); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        internal static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        static Dictionary<string, string> Values()
        {
            if (values != null) return values;
            values = new Dictionary<string, string>();
            if (File.Exists(path))
                foreach (string line in File.ReadAllLines(path))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0) values[Uri.UnescapeDataString(line.Substring(0, eq))] = Uri.UnescapeDataString(line.Substring(eq + 1));
                }
            return values;
        }
        internal static void Reload(string file) { path = file; values = null; }
        /// <summary>
        /// Every set writes the whole file at once through Save. Unity keeps changes in memory
        /// until Save is called or the application quits.
        /// </summary>
        static void Set(string key, string value) { Values()[key] = value; Save(); }
        static string Get(string key) { return Values().TryGetValue(key, out string v) ? v : null; }

        public static void Save()
        {
            File.WriteAllLines(path, Values().Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
        }
        public static bool HasKey(string key) { return Values().ContainsKey(key); }
        public static void DeleteKey(string key) { Values().Remove(key); Save(); }
        public static void DeleteAll() { Values().Clear(); Save(); }
        public static void SetInt(string key, int value) { Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s:" + value); }
        public static int GetInt(string key, int defaultValue = 0)
        {
            string v = Get(key);
            return v != null && v.StartsWith("i:") ? int.Parse(v.Substring(2), CultureInfo.InvariantCulture) : defaultValue;
        }
        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string v = Get(key);
            return v != null && v.StartsWith("f:") ? float.Parse(v.Substring(2), CultureInfo.InvariantCulture) : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            string v = Get(key);
            return v != null && v.StartsWith("s:") ? v.Substring(2) : defaultValue;
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; }
        public static bool lockCursor { get; set; }
        public static bool showCursor { get; set; } = true;
        /// <summary>
        /// Always these three fixed entries, unlike Unity, which lists the modes the display
        /// supports.
        /// </summary>
        public static Resolution[] resolutions { get; } =
        {
            new Resolution { width = 1024, height = 768, refreshRate = 60 },
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        // The level chosen is kept with the PlayerPrefs, as a standalone player keeps it.
        public static string[] names { get; } = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        public static int GetQualityLevel() { return PlayerPrefs.GetInt("UnityGraphicsQuality", 3); }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { PlayerPrefs.SetInt("UnityGraphicsQuality", Mathf.Clamp(index, 0, names.Length - 1)); }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3,
    }

    // Keys are held or released by the host (Host.PressKey / ReleaseKey); a key is "down" on the frame
    // it was pressed and "up" on the frame it was released. Key names are KeyCode names.
    public static class Input
    {
        internal static readonly HashSet<string> held = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal static readonly HashSet<string> down = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal static readonly HashSet<string> up = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition { get; internal set; }
        public static bool anyKeyDown { get { return down.Count > 0; } }

        /// <summary>
        /// Matches a held name case-insensitively and gives false for any name not held. Unity
        /// takes its own lower-case key names such as "space" and throws ArgumentException for a
        /// name it does not know.
        /// </summary>
        public static bool GetKey(string name) { return held.Contains(name); }
        public static bool GetKeyDown(string name) { return down.Contains(name); }
        public static bool GetKeyUp(string name) { return up.Contains(name); }
        public static bool GetKey(KeyCode key) { return GetKey(key.ToString()); }
        public static bool GetKeyDown(KeyCode key) { return GetKeyDown(key.ToString()); }
        public static bool GetKeyUp(KeyCode key) { return GetKeyUp(key.ToString()); }
        /// <summary>
        /// An axis the host never set reads 0 here. Unity throws ArgumentException for an axis not
        /// defined in the input settings.
        /// </summary>
        public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }
        internal static void EndFrame() { down.Clear(); up.Clear(); }
    }

    public sealed class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public sealed class GUIStyle
    {
        public string name = "";
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyle() { }
        public GUIStyle(string name) { this.name = name; }
        public static implicit operator GUIStyle(string str) { return new GUIStyle(str); }
    }

    public sealed class GUILayoutOption { }

    public static class GUI
    {
        internal static readonly HashSet<string> pressed = new HashSet<string>();
        public static Color color = Color.white;
        public static Color contentColor = Color.white;
        public delegate void WindowFunction(int id);
        internal static bool Pressed(string text) { return text != null && pressed.Remove(text); }

        public static bool Button(Rect position, string text) { return Pressed(text); }
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void DragWindow(Rect position) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { }
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed(text); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Pressed(text) ? !value : value; }
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            int i = Array.FindIndex(texts, GUI.Pressed);
            return i >= 0 ? i : selected;
        }
        public static string TextField(string text, params GUILayoutOption[] options) { return text; }
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
        {
            func(id);
            return screenRect;
        }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void FlexibleSpace() { }
        public static void Space(float pixels) { }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
    }

    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}
