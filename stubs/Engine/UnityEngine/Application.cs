// Stand-in for UnityEngine.Debug, Application, Screen, Cursor, QualitySettings, TextAsset and
// Gizmos: log lines, opened URLs and Quit are kept for the host to read; nothing is drawn.
using System;
using System.Threading;
using StandIn;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public class Logger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        public static Logger unityLogger { get; } = new Logger();

        /// <summary>
        /// Always true in this stub; Unity gives true only in the editor or in a development build.
        /// </summary>
        public static bool isDebugBuild => true;

        public static void Log(object message) => Host.AddLog(LogType.Log, message);

        public static void Log(object message, Object context) => Host.AddLog(LogType.Log, message);

        public static void LogWarning(object message) => Host.AddLog(LogType.Warning, message);

        public static void LogWarning(object message, Object context) => Host.AddLog(LogType.Warning, message);

        public static void LogError(object message) => Host.AddLog(LogType.Error, message);

        public static void LogError(object message, Object context) => Host.AddLog(LogType.Error, message);

        public static void LogException(Exception exception) => Host.AddLog(LogType.Exception, exception);

        public static void LogException(Exception exception, Object context) => Host.AddLog(LogType.Exception, exception);

        public static void DrawRay(Vector3 start, Vector3 dir)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f)
        {
        }

    }

    public static class Application
    {
        internal static CancellationTokenSource exitSource = new CancellationTokenSource();

        public static bool isEditor => false;

        public static bool isPlaying => true;

        public static bool isFocused => true;

        public static int targetFrameRate { get; set; } = -1;

        public static CancellationToken exitCancellationToken => exitSource.Token;

        public static event Action quitting;

        public static void OpenURL(string url) => Host.openedUrls.Add(url);

        /// <summary>Records the quit for the host, sends OnApplicationQuit and cancels exitCancellationToken.</summary>
        public static void Quit()
        {
            if (Host.QuitCalled) return;
            Host.QuitCalled = true;
            World.Broadcast("OnApplicationQuit");
            quitting?.Invoke();
            exitSource.Cancel();
        }

        /// <summary>
        /// The exit code is dropped in this stub; Unity returns it as the player's exit code on
        /// Windows, Mac and Linux.
        /// </summary>
        public static void Quit(int exitCode) => Quit();
    }

    public static class Screen
    {
        /// <summary>
        /// Settable in this stub; in Unity width and height are read-only, follow the player window
        /// and change through Screen.SetResolution.
        /// </summary>
        public static int width { get; set; } = 1920;

        public static int height { get; set; } = 1080;

        public static Rect safeArea { get; set; } = new Rect(0f, 0f, 1920f, 1080f);

    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }

        public static bool visible { get; set; } = true;
    }

    public static class QualitySettings
    {
        private static int level;

        /// <summary>
        /// Only stores the index in this stub; Unity also applies that level's quality settings.
        /// </summary>
        public static void SetQualityLevel(int index) => level = index;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = index;
    }

    public class TextAsset : Object
    {
        private readonly byte[] content;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            content = System.Text.Encoding.UTF8.GetBytes(text ?? "");
        }

        public string text => System.Text.Encoding.UTF8.GetString(content);

        public byte[] bytes => content;

    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation)
        {
        }

        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Vector3 scale)
        {
        }
    }
}
