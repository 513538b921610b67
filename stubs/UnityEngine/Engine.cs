// Stand-in of Unity's Time, Debug, Application, Screen, SystemInfo, Input, attributes and XR settings: plain replacement, Unity can't run here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Simulated clock: advanced by Host.Step only.
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float smoothDeltaTime => deltaTime;
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledTime += dt;
            deltaTime = dt;
            time += deltaTime;
            frameCount++;
        }
        internal static void Restart() { time = deltaTime = unscaledTime = 0; frameCount = 0; }
    }

    public enum LogType { Error, Warning, Log, Exception }

    // Writes to stderr and raises Application.logMessageReceived.
    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogException(Exception e)
        {
            System.Console.Error.WriteLine("Exception: " + e);
            Application.Raise(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", LogType.Exception);
        }
        static void Write(object message, LogType type)
        {
            string text = message?.ToString() ?? "Null";
            System.Console.Error.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Raise(text, "", type);
        }
    }

    public enum RuntimePlatform { Android }

    public enum SystemLanguage
    {
        English, French
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Raise(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        public static int targetFrameRate { get; set; } = -1;
        public static bool isPlaying => true;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static SystemLanguage systemLanguage => Host.Language;
        public static void Quit() => Host.QuitRequested = true;

        // The user's browser is outside: the address is printed and kept for the host.
        public static void OpenURL(string url)
        {
            Host.LastOpenedUrl = url;
            System.Console.WriteLine("OpenURL: " + url);
        }
    }

    public enum ScreenOrientation { Portrait, LandscapeLeft }

    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    public static class SystemInfo
    {
        public static bool supportsGyroscope => Host.SupportsGyroscope;
    }

    public static class Handheld
    {
        public static void Vibrate() { }
    }

    public enum KeyCode
    {
        C = 99, LeftShift = 304
    }

    public enum TouchPhase { Began }

    public struct Touch
    {
        public TouchPhase phase;
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public float updateInterval { get; set; }
        public Quaternion attitude => Quaternion.identity;
    }

    // State the host sets (Host.SetMouse, Host.PressKeys); edges are seen in the next frame.
    public static class Input
    {
        internal static Vector3 nextMouse;
        internal static bool nextPressed, pressed, down, up;
        internal static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButton(int button) => button == 0 && pressed;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool touchSupported => false;
        public static Touch[] touches => new Touch[0];
        public static Gyroscope gyro { get; } = new Gyroscope();

        internal static void NextFrame()
        {
            mousePosition = nextMouse;
            down = nextPressed && !pressed;
            up = !nextPressed && pressed;
            pressed = nextPressed;
            keys.Clear();
            keys.UnionWith(nextKeys);
            nextKeys.Clear();
        }
        internal static void Clear()
        {
            nextMouse = mousePosition = Vector3.zero;
            nextPressed = pressed = down = up = false;
            keys.Clear(); nextKeys.Clear();
            gyro.enabled = false;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }

    // AddComponent adds the required component first when it is missing.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}

namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled { get; set; }
        public static string loadedDeviceName { get; internal set; } = "";
        public static void LoadDeviceByName(string deviceName) => loadedDeviceName = deviceName;
    }

    public static class InputTracking
    {
        public static void Recenter() { }
    }
}

namespace UnityEngine.Assertions
{
    // PlayerHudViewController only imports the namespace.
    public static class Assert { }
}
