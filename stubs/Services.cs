// Stand-in for Unity's static services: Time, Application, PlayerPrefs (kept in a file under persistentDataPath),
// Input and Touch, Screen, Resources, Debug, QualitySettings, Random and SceneManager, written for this project;
// no rendering/audio/physics engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum SystemLanguage { English, Chinese, Korean }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum TouchPhase { Began, Moved }

    public static class Time
    {
        public static float deltaTime => Engine.s_DeltaTime;
    }

    public static class Application
    {
        public static bool isPlaying => true;
        public static string persistentDataPath => EngineHost.DataPath;
        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage => EngineHost.SystemLanguage;
        public static NetworkReachability internetReachability => EngineHost.InternetReachability;
        public static void Quit() { Debug.Log("Application.Quit"); Engine.s_Quit = true; }
    }

    public static class QualitySettings
    {
        static int s_Level = 2;
        public static int vSyncCount { get; set; }
        public static void SetQualityLevel(int index) => s_Level = index;
        public static int GetQualityLevel() => s_Level;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        // The game's frames only: the reflection frames of the engine's message call are left out.
        public static void LogException(Exception e)
        {
            var lines = new List<string> { e.GetType().FullName + ": " + e.Message };
            foreach (string l in (e.StackTrace ?? "").Split('\n'))
                if (!l.Contains("System.Reflection.") && !l.Contains("InvokeStub_")) lines.Add(l.TrimEnd('\r'));
            Console.WriteLine(string.Join("\n", lines));
        }
    }

    public static class PlayerPrefs
    {
        sealed class Store { public Dictionary<string, int> Ints { get; set; } = new(); public Dictionary<string, string> Strings { get; set; } = new(); }
        static Store s_Store;
        static string s_Path;

        static Store Data
        {
            get
            {
                string path = Path.Combine(EngineHost.DataPath, "playerprefs.json");
                if (s_Path != path)
                {
                    s_Path = path;
                    s_Store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
                }
                return s_Store;
            }
        }
        static void Write()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(s_Path));
            File.WriteAllText(s_Path, JsonSerializer.Serialize(s_Store));
        }

        public static int GetInt(string key) => Data.Ints.TryGetValue(key, out int v) ? v : 0;
        /// <summary>
        /// Every SetInt and SetString writes the whole store to disk at once. Unity keeps changes
        /// in memory until PlayerPrefs.Save or until the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Data.Ints[key] = value; Data.Strings.Remove(key); Write(); }
        public static string GetString(string key) => Data.Strings.TryGetValue(key, out string v) ? v : "";
        public static void SetString(string key, string value) { Data.Strings[key] = value; Data.Ints.Remove(key); Write(); }
    }

    public struct Touch
    {
        public TouchPhase phase { get; }
        public Vector2 position { get; }
    }

    public static class Input
    {
        internal static readonly HashSet<string> s_Held = new(), s_Down = new(), s_Up = new(), s_NextDown = new(), s_NextUp = new();
        internal static Vector3 s_Mouse, s_NextMouse;
        internal static Touch[] s_Touches = new Touch[0];

        internal static void BeginFrame()
        {
            s_Down.Clear(); s_Down.UnionWith(s_NextDown); s_NextDown.Clear();
            s_Up.Clear(); s_Up.UnionWith(s_NextUp); s_NextUp.Clear();
            s_Mouse = s_NextMouse;
        }
        /// <summary>
        /// A button name that was never set up just reads as false here. Unity throws an
        /// ArgumentException for a button that is not defined in the Input Manager.
        /// </summary>
        public static bool GetButton(string buttonName) => s_Held.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => s_Down.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => s_Up.Contains(buttonName);
        public static Vector3 mousePosition => s_Mouse;
        public static int touchCount => s_Touches.Length;
        public static Touch GetTouch(int index) => s_Touches[index];
    }

    public static class Screen
    {
        public static int height => EngineHost.ScreenHeight;
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Registry = new();
        /// <summary>
        /// Only objects placed in s_Registry can be found, and nothing is read from a Resources
        /// folder. A destroyed entry gives null.
        /// </summary>
        public static Object Load(string path) => s_Registry.TryGetValue(path, out Object o) && o ? o : null;
    }

    public static class Random
    {
        internal static System.Random s_Rng = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive > minInclusive ? s_Rng.Next(minInclusive, maxExclusive) : maxExclusive < minInclusive ? s_Rng.Next(maxExclusive + 1, minInclusive + 1) : minInclusive;
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
        public static float value => s_Rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The switch happens at the end of the frame.
        public static void LoadScene(string sceneName) => Engine.s_PendingScene = sceneName;
    }
}
