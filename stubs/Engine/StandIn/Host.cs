// The stand-in's host API: what the engine's editor and player do around the program's scripts.
// Used only by the example and the tests: reset the world, run frames, set serialized fields,
// create assets and prefabs, register and start scenes, read the log, opened URLs and Quit.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static partial class Host
    {
        private sealed class FrameContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            internal Thread thread;

            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == thread)
                {
                    d(state);
                    return;
                }
                using var done = new ManualResetEventSlim();
                Post(s =>
                {
                    try
                    {
                        d(s);
                    }
                    finally
                    {
                        done.Set();
                    }
                }, state);
                done.Wait();
            }

            public override SynchronizationContext CreateCopy() => this;

            internal void Pump()
            {
                for (int i = 0; i < 100000 && queue.TryDequeue(out var item); i++)
                {
                    try
                    {
                        item.callback(item.state);
                    }
                    catch (Exception exception)
                    {
                        Debug.LogException(exception);
                    }
                }
            }
        }

        private static readonly FrameContext context = new FrameContext();
        private static readonly List<string> logLines = new List<string>();
        internal static readonly List<string> openedUrls = new List<string>();
        private static TimeSpan lastFrameTime;

        /// <summary>Real time since the stand-in started.</summary>
        public static Stopwatch RealTime { get; } = Stopwatch.StartNew();

        /// <summary>The game time step of one frame, unless UseRealTime is set.</summary>
        public static float FrameStep { get; set; } = 0.02f;

        /// <summary>When set, Time advances by the real time between frames.</summary>
        public static bool UseRealTime { get; set; }

        /// <summary>Called with each log line as it is written (the example prints them).</summary>
        public static Action<LogType, string> OnLog { get; set; }

        public static IReadOnlyList<string> Log
        {
            get
            {
                lock (logLines) return logLines.ToArray();
            }
        }

        public static IReadOnlyList<string> OpenedUrls => openedUrls.ToArray();

        public static bool QuitCalled { get; internal set; }

        internal static void AddLog(LogType type, object message)
        {
            if (!Debug.unityLogger.logEnabled) return;
            string line = type + ": " + (message is Exception exception ? exception.ToString() : message?.ToString() ?? "Null");
            lock (logLines) logLines.Add(line);
            OnLog?.Invoke(type, line);
        }

        /// <summary>Ends every scene, object and asset, and starts again with an empty active scene.</summary>
        public static void Reset()
        {
            InstallContext();
            World.Reset();
            SceneManager.Reset();
            Loop.RunReset();
            while (context.queue.TryDequeue(out _))
            {
            }
            lock (logLines) logLines.Clear();
            openedUrls.Clear();
            QuitCalled = false;
            Application.exitSource = new CancellationTokenSource();
            Debug.unityLogger.logEnabled = true;
            Cursor.lockState = CursorLockMode.None;
            Time.time = 0f;
            Time.unscaledTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            lastFrameTime = RealTime.Elapsed;
        }

        private static void InstallContext()
        {
            context.thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(context);
        }

        /// <summary>Runs one frame: scene loads, Start, FixedUpdate and physics, Update, coroutines,
        /// LateUpdate, end of frame, deferred Destroy, then clears the per-frame input.</summary>
        public static void Frame()
        {
            InstallContext();
            TimeSpan now = RealTime.Elapsed;
            float step = UseRealTime ? (float)(now - lastFrameTime).TotalSeconds : FrameStep;
            lastFrameTime = now;
            Time.unscaledDeltaTime = step;
            Time.deltaTime = step * Time.timeScale;
            Time.unscaledTime += step;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            SceneManager.Advance();
            World.RunStarts();
            World.RunPhase("FixedUpdate");
            Loop.RunFixedUpdate();
            World.RunCoroutines(Phase.FixedUpdate);
            World.RunStarts();
            World.RunPhase("Update");
            World.RunCoroutines(Phase.Update);
            context.Pump();
            Loop.RunUpdate();
            context.Pump();
            World.RunPhase("LateUpdate");
            Loop.RunLateUpdate();
            World.RunCoroutines(Phase.EndOfFrame);
            Loop.RunEndOfFrame();
            context.Pump();
            World.RunDestroys();
            Loop.RunAfterFrame();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        /// <summary>Runs frames until the condition holds; throws TimeoutException after timeoutSeconds of real time.</summary>
        public static void RunUntil(Func<bool> condition, double timeoutSeconds = 20)
        {
            TimeSpan end = RealTime.Elapsed + TimeSpan.FromSeconds(timeoutSeconds);
            while (!condition())
            {
                if (RealTime.Elapsed > end) throw new TimeoutException("The condition did not hold within " + timeoutSeconds + " s.");
                Frame();
                Thread.Sleep(1);
            }
        }

        /// <summary>Runs frames for that much game time.</summary>
        public static void RunFor(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end) Frame();
        }

        /// <summary>Sets a serialized field by name (private [SerializeField] fields and [field: SerializeField] properties too).</summary>
        public static T Set<T>(T target, string field, object value)
        {
            Serialization.SetField(target, field, value);
            return target;
        }

        /// <summary>Creates a ScriptableObject asset with its fields set before its Awake and OnEnable run.</summary>
        public static T CreateAsset<T>(params (string field, object value)[] fields) where T : ScriptableObject
        {
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = typeof(T).Name;
            Serialization.InitDefaults(asset);
            foreach ((string field, object value) in fields) Serialization.SetField(asset, field, value);
            World.EnableAsset(asset);
            return asset;
        }

        /// <summary>Makes a prefab: a GameObject in no scene, built by build, whose scripts get no
        /// lifecycle calls until Instantiate clones it.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build = null)
        {
            World.prefabDepth++;
            try
            {
                var root = new GameObject(name);
                build?.Invoke(root);
                return root;
            }
            finally
            {
                World.prefabDepth--;
            }
        }

        /// <summary>Builds objects in the active scene as a scene load does: Awake and OnEnable run once build is done.</summary>
        public static void Build(Action build) => World.Deferred(build);

        /// <summary>Registers a named scene with the code that builds its objects (the build settings).</summary>
        public static void RegisterScene(string name, Action build) => SceneManager.registered[name] = (SceneManager.registered.Count, build);

        /// <summary>Loads a registered scene at once as the only scene, as the player does with its first scene.</summary>
        public static void StartScene(string name) => SceneManager.Load(name, LoadSceneMode.Single);
    }
}
