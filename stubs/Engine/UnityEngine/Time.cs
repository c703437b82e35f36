// Stand-in for UnityEngine.Time: game time advances by a fixed step per frame (or by the real
// elapsed time when the host asks for real time).
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float unscaledDeltaTime { get; internal set; } = 1f / 60f;
        public static float fixedDeltaTime { get; set; } = 1f / 60f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup => (float)StandIn.Host.RealTime.Elapsed.TotalSeconds;
    }
}
