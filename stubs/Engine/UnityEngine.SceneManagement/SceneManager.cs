// Stand-in for UnityEngine.SceneManagement: scenes registered by the host load over frames with
// AsyncOperation progress; objects made while a scene is active belong to it and are destroyed
// with it.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name => data?.name;

        public bool isLoaded => data != null && data.isLoaded;

        public int buildIndex => data?.buildIndex ?? -1;

        public int handle => data?.handle ?? 0;

        /// <summary>
        /// Always Assets/Scenes/&lt;name&gt;.unity in this stub; Unity returns the scene's actual
        /// asset path, whatever folder the scene is in.
        /// </summary>
        public string path => data == null ? "" : "Assets/Scenes/" + data.name + ".unity";

        public bool IsValid() => data != null;

        public GameObject[] GetRootGameObjects()
        {
            SceneData self = data;
            return World.all.Where(g => !g.destroyed && g.sceneData == self && g.transform.parent == null).ToArray();
        }

        public bool Equals(Scene other) => data == other.data;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
    }

    public static class SceneManager
    {
        /// <summary>
        /// Every load or unload takes three Advance calls in this stub. A load's progress reads
        /// 0.3, then 0.6, and it completes on the third call, or holds at 0.9 while
        /// allowSceneActivation is false. Unity's load time depends on the scene.
        /// </summary>
        private const int LoadFrames = 3;

        private sealed class Job
        {
            internal AsyncOperation operation;
            internal SceneData scene;
            internal string name;
            internal LoadSceneMode mode;
            internal bool unload;
            internal int frames;
        }

        internal static readonly Dictionary<string, (int index, Action build)> registered = new Dictionary<string, (int, Action)>();
        private static readonly List<Job> jobs = new List<Job>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCount => World.scenes.Count;

        public static int loadedSceneCount => World.scenes.Count(s => s.isLoaded);

        public static Scene GetActiveScene() => new Scene(World.activeScene);

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Scene previous = GetActiveScene();
            World.activeScene = scene.data;
            if (previous != scene) activeSceneChanged?.Invoke(previous, scene);
            return true;
        }

        /// <summary>
        /// Matches the exact name only in this stub; Unity also accepts the scene's path as shown
        /// in the build settings, without the .unity extension.
        /// </summary>
        public static Scene GetSceneByName(string name) => new Scene(World.scenes.FirstOrDefault(s => s.name == name));

        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= World.scenes.Count) throw new ArgumentException("Index out of range");
            return new Scene(World.scenes[index]);
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        /// <summary>Loads at the start of the next frame, as the engine does.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Job job = Queue(sceneName, mode);
            if (job != null) job.frames = LoadFrames;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode)?.operation;

        private static Job Queue(string sceneName, LoadSceneMode mode)
        {
            if (!registered.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var job = new Job { operation = new AsyncOperation(), name = sceneName, mode = mode };
            jobs.Add(job);
            return job;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Unlike Unity, which refuses to unload the last loaded scene, this stub queues the
            // unload of any loaded scene.
            if (!scene.isLoaded || jobs.Any(j => j.unload && j.scene == scene.data)) return null;
            var job = new Job { operation = new AsyncOperation(), scene = scene.data, unload = true };
            jobs.Add(job);
            return job.operation;
        }

        /// <summary>Advances the loads and unloads by one frame (run by the host at the start of each frame).</summary>
        internal static void Advance()
        {
            foreach (Job job in jobs.ToArray())
            {
                job.frames++;
                if (job.frames < LoadFrames)
                {
                    job.operation.progress = 0.9f * job.frames / LoadFrames;
                    continue;
                }
                if (!job.unload && !job.operation.allowSceneActivation)
                {
                    job.operation.progress = 0.9f;
                    continue;
                }
                jobs.Remove(job);
                if (job.unload)
                {
                    World.UnloadScene(job.scene);
                    sceneUnloaded?.Invoke(new Scene(job.scene));
                }
                else
                {
                    Load(job.name, job.mode);
                }
                job.operation.Complete();
            }
        }

        internal static void Load(string name, LoadSceneMode mode)
        {
            (int index, Action build) entry = registered[name];
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in World.scenes.ToArray()) World.UnloadScene(old);
            }
            var scene = new SceneData(name, entry.index);
            World.scenes.Add(scene);
            SceneData previousLoading = World.loadingScene;
            World.loadingScene = scene;
            try
            {
                World.Deferred(() =>
                {
                    entry.build?.Invoke();
                    scene.isLoaded = true;
                });
            }
            finally
            {
                World.loadingScene = previousLoading;
            }
            if (mode == LoadSceneMode.Single || World.activeScene == null) SetActiveScene(new Scene(scene));
            sceneLoaded?.Invoke(new Scene(scene), mode);
        }

        internal static void Reset()
        {
            jobs.Clear();
            registered.Clear();
        }
    }
}
