// Stand-in for Unity's Debug, Application and Screen: log lines go to standard output and to
// Application.logMessageReceived; paths and screen size are settable by the host.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType
    {
        /// <summary>
        /// Unity's LogType also has Assert = 1, left out here.
        /// </summary>
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        LinuxPlayer = 13,
    }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, "", Text(message), ""); }
        public static void LogWarning(object message) { Write(LogType.Warning, "Warning: ", Text(message), ""); }
        public static void LogError(object message) { Write(LogType.Error, "Error: ", Text(message), ""); }

        public static void LogException(Exception e)
        {
            if (e == null) { LogError("LogException: null"); return; }
            Write(LogType.Exception, "Exception: ", e.GetType().Name + ": " + e.Message, e.StackTrace ?? "");
        }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        static void Write(LogType type, string prefix, string condition, string stackTrace)
        {
            Console.Out.WriteLine(prefix + condition);
            Console.Out.Flush();
            Application.Raise(condition, stackTrace, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler == null) return;
            try { handler(condition, stackTrace, type); }
            catch (Exception e) { Console.Out.WriteLine("Exception: logMessageReceived handler: " + e.Message); }
        }

        static string streamingPath;
        static string persistentPath;

        // Assets folder read by Resources.Load; default "Assets" under the current directory.
        public static string streamingAssetsPath
        {
            get { return streamingPath ?? Path.Combine(Environment.CurrentDirectory, "Assets"); }
            // Unity's streamingAssetsPath and persistentDataPath are read-only; here the host can
            // set them.
            set { streamingPath = value; }
        }

        // Default: a folder under the temp directory, created on first use.
        public static string persistentDataPath
        {
            get
            {
                if (persistentPath == null)
                {
                    persistentPath = Path.Combine(Path.GetTempPath(), "angelica-persistent");
                    try { Directory.CreateDirectory(persistentPath); } catch (Exception) { }
                }
                return persistentPath;
            }
            set { persistentPath = value; }
        }

        /// <summary>
        /// These are fixed here, where Unity reports the project's version, whether it runs in the
        /// editor and the real platform.
        /// </summary>
        public static string version { get { return "1.0.0"; } }
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// Unity's Screen.width, height and dpi are read-only; here the host sets them.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 160f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }
}
