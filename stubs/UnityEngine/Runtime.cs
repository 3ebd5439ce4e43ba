// Stand-in for UnityEngine's runtime services: Time, Debug, Application (on Android, the platform the game is built
// for), Input, Screen, SystemInfo, the yield instructions (Coroutine, WaitForSeconds, ...), AsyncOperation, the
// inspector attributes and the small enums.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static bool isDebugBuild => false;
        public static void Log(object message) => Engine.Out.WriteLine(message ?? "Null");
        public static void LogWarning(object message) => Engine.Out.WriteLine("[Warning] " + (message ?? "Null"));
        public static void LogError(object message) => Engine.Out.WriteLine("[Error] " + (message ?? "Null"));
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
    }

    public enum RuntimePlatform { OSXEditor = 0, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }
    public enum KeyCode { Backspace = 8, Escape = 27 }

    public static class Application
    {
        public static string persistentDataPath { get { Directory.CreateDirectory(Engine.DataPath); return Engine.DataPath; } }
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string version => "1.0.0";
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        // Leaving the game, as on a phone: it is paused (OnApplicationPause), then the run ends.
        public static void Quit()
        {
            if (!Engine.paused) Engine.SendPause(true);
            Engine.QuitRequested = true;
        }
        public static void OpenURL(string url) => Engine.Out.WriteLine("OpenURL: " + url);
    }

    public static class Input
    {
        static HashSet<KeyCode> down = new HashSet<KeyCode>(), next = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        // Stand-in only: the player moves the pointer and presses keys (down for exactly the next frame).
        public static void SetMousePosition(Vector3 position) => mousePosition = position;
        public static void PressKey(KeyCode key) => next.Add(key);
        internal static void BeginFrame() { down = next; next = new HashSet<KeyCode>(); }
        internal static void EndFrame() => down.Clear();
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Environment.GetEnvironmentVariable("GAME_DEVICE_ID") is { Length: > 0 } id ? id
            : Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Path.GetFullPath(Engine.DataPath)))).ToLowerInvariant();
        public static string deviceModel => "PC";
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
        public static DeviceType deviceType => DeviceType.Desktop;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    // Anything yielded from a coroutine that is waited on until keepWaiting turns false (WWW derives from it).
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal double resumeAt;
        internal int readyFrame;
        internal bool done;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute { }
}
