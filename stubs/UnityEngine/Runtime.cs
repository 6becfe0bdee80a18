// A plain stand-in for the Unity engine (UnityEngine): application paths and settings, PlayerPrefs,
// Debug, Time, Screen and Input (set by the host), and AndroidJava* that compile only.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        LinuxPlayer = 13,
        Android = 11
    }

    public static class Application
    {
        /// <summary>A setting: the PERSISTENT_DATA_PATH environment variable, or the host sets it.</summary>
        public static string persistentDataPath { get; set; } = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ColoringAlbum");

        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Assets");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        /// <summary>
        /// Always LinuxPlayer here.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
    }

    /// <summary>Kept in persistentDataPath/PlayerPrefs.txt, a key=value a line.</summary>
    public static class PlayerPrefs
    {
        private static string file => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        private static Dictionary<string, string> Read()
        {
            Dictionary<string, string> prefs = new Dictionary<string, string>();
            if (!File.Exists(file)) return prefs;
            foreach (string line in File.ReadAllLines(file))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) prefs[line.Substring(0, eq)] = line.Substring(eq + 1);
            }
            return prefs;
        }

        public static bool HasKey(string key) => Read().ContainsKey(key);

        /// <summary>
        /// Writes the file on every call, whereas Unity keeps changes in memory until
        /// PlayerPrefs.Save or quitting.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Dictionary<string, string> prefs = Read();
            prefs[key] = value.ToString();
            Directory.CreateDirectory(Application.persistentDataPath);
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in prefs) lines.Add(pair.Key + "=" + pair.Value);
            File.WriteAllLines(file, lines);
        }
    }

    public static class Debug
    {
        /// <summary>The errors logged since the host's last Reset.</summary>
        internal static readonly List<string> errors = new List<string>();

        public static void LogError(object message)
        {
            errors.Add(message?.ToString());
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception) => LogError(exception);
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 1/30 s each frame, unlike Unity, where deltaTime follows the real frame time.
        /// </summary>
        public static float deltaTime => 1f / 30f;
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed to 1080 by 1920, unlike Unity, which reports the real screen size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Input
    {
        internal static readonly List<Touch> touches = new List<Touch>();
        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
    }

    public delegate void AndroidJavaRunnable();

    /// <summary>Compiles only: its callers run on Android only.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) => throw new PlatformNotSupportedException("Android only");
        public void Call(string methodName, params object[] args) => throw new PlatformNotSupportedException("Android only");
        public T Call<T>(string methodName, params object[] args) => throw new PlatformNotSupportedException("Android only");
        public T GetStatic<T>(string fieldName) => throw new PlatformNotSupportedException("Android only");
        public T CallStatic<T>(string methodName, params object[] args) => throw new PlatformNotSupportedException("Android only");
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
