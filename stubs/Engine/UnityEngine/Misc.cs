// Stand-in for Unity's small services (UnityEngine): Time, Random, PlayerPrefs, Debug, Application, Resources, Input,
// Gyroscope, SystemInfo, Handheld, GUILayout and the script attributes. Devices are set by the host.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Stands in for small UnityEngine services: time and frame count come from Host, and Random
    /// wraps a seeded System.Random. Debug writes to the console and to Host.Logs, and raises
    /// logMessageReceived. The platform, device readings and resources are whatever the host sets.
    /// </summary>
    public static class Time
    {
        public static float time { get { return (float)Host.time; } }  // simulated, from Host.Frame
        public static float deltaTime { get; internal set; }
        public static int frameCount { get { return Host.frame; } }
    }

    public static class Random
    {
        static System.Random rng = new System.Random(1);
        public static void InitState(int seed) { rng = new System.Random(seed); }
        public static float value { get { return rng.Next(0x1000001) / (float)0x1000000; } } // 0..1 inclusive
        public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : min; } // max excluded
        public static float Range(float min, float max) { return min + (max - min) * value; }    // max included
    }

    // In memory.
    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this dictionary for the life of the process, unlike Unity, which
        /// writes PlayerPrefs to storage and keeps them between runs.
        /// </summary>
        internal static readonly Dictionary<string, object> data = new Dictionary<string, object>();
        public static string GetString(string key, string defaultValue = "") { return data.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { return data.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static void SetString(string key, string value) { data[key] = value; }
        public static void SetInt(string key, int value) { data[key] = value; }
        public static bool HasKey(string key) { return data.ContainsKey(key); }
        public static void DeleteKey(string key) { data.Remove(key); }
        public static void DeleteAll() { data.Clear(); }
    }

    public enum LogType { Error = 0, Log = 3, Exception = 4 }

    // Prints to the console, appends to Host.Logs and raises Application.logMessageReceived.
    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message, ""); }
        public static void LogError(object message) { Write(LogType.Error, message, ""); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); }

        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (Host.Logs) Host.Logs.Add(text);
            Console.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text + (stackTrace.Length > 0 ? "\n" + stackTrace : ""));
            Application.Raise(text, stackTrace, type);
        }
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Raise(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }
        internal static void ClearListeners() { logMessageReceived = null; }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer; // set by the host
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); } // no browser: logs the address
        /// <summary>
        /// Every app here shares one folder under the system temp path, unlike Unity, which gives
        /// each app its own folder.
        /// </summary>
        public static string persistentDataPath
        {
            get { var p = Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistentData"); Directory.CreateDirectory(p); return p; }
        }
    }

    // Load returns the prefab the host registered under that name (Host.MakePrefab), or null.
    public static class Resources
    {
        public static Object Load(string path) { return Host.resources.TryGetValue(path, out var o) ? o : null; }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }               // set by the host
        public static Gyroscope gyro { get; internal set; } = new Gyroscope();
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get; set; } = Quaternion.identity;  // set by the host
    }

    public static class SystemInfo
    {
        public static bool supportsGyroscope { get; set; }              // false unless the host sets it
    }

    public enum FullScreenMovieControlMode { Hidden = 3 }
    public enum FullScreenMovieScalingMode { AspectFill = 2 }

    public static class Handheld
    {
        // No video device: logs the movie and returns.
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Log("PlayFullScreenMovie: " + path);
            return true;
        }
    }

    public sealed class GUILayoutOption { }

    // Nothing is drawn; buttons are never pressed.
    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return false; }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
    }

    // ---- attributes ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    /// <summary>
    /// The header text and the space height are ignored in this stub, while Unity keeps them in
    /// readonly fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    // AddComponent adds the required components first.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
