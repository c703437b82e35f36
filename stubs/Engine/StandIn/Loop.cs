// Stand-in for the engine's player loop: the hooks that the engine-side libraries (UniTask, DOTween,
// UnityWebRequest, the physics step) hang on. Host runs them once per frame.
using System;

namespace StandIn
{
    public static class Loop
    {
        /// <summary>Runs in the FixedUpdate phase, after the behaviours' FixedUpdate (the physics step).</summary>
        public static event Action FixedUpdate;
        /// <summary>Runs in the Update phase, after the behaviours' Update and the coroutines.</summary>
        public static event Action Update;
        /// <summary>Runs in the LateUpdate phase.</summary>
        public static event Action LateUpdate;
        /// <summary>Runs at the end of the frame.</summary>
        public static event Action EndOfFrame;
        /// <summary>Runs last in the frame: per-frame input is cleared here.</summary>
        public static event Action AfterFrame;
        /// <summary>Runs when the host resets the world: drop all pending work.</summary>
        public static event Action Reset;

        internal static void RunFixedUpdate() => FixedUpdate?.Invoke();
        internal static void RunUpdate() => Update?.Invoke();
        internal static void RunLateUpdate() => LateUpdate?.Invoke();
        internal static void RunEndOfFrame() => EndOfFrame?.Invoke();
        internal static void RunAfterFrame() => AfterFrame?.Invoke();
        internal static void RunReset() => Reset?.Invoke();
    }
}
