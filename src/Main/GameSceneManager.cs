/*
 * Loads and unloads the city, TorneZa and numbered zone scenes additively, awaiting Unity's async
 * operations and raising events when each finishes. It keeps the current zone id and the latest
 * load and unload operations, so other code can poll progress. StartCity, OpenTorneZa and
 * ChangeZone do no scene work themselves: they run whatever handler is subscribed and return its
 * task.
 */
using System;
using Core;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Main
{
    [CreateAssetMenu(fileName = "GameSceneManager", menuName = "Belvevik/SceneManagement/GameSceneManager")]
    public class GameSceneManager : BaseScriptableObject
    {
        /// <summary>
        /// Replaced by each additive or single load, so it always refers to the most recent one.
        /// </summary>
        public AsyncOperation LoadOperation { get; private set; }
        public AsyncOperation UnloadOperation { get; private set; }
        /// <summary>
        /// Zero when no zone has been loaded or after UnloadCurrentZone.
        /// </summary>
        public int CurrentZoneId { get; private set; }
        private string currentSceneName;

        public event Action<string> SceneLoaded;
        public event Action<string> AdditiveSceneLoaded;
        public event Action<string> SceneUnloaded;
        public event Action<int, string> ZoneChanged;

        public event Func<UniTask> OnStartCity;
        public event Func<UniTask> OnTorneZa;
        public event Func<int, UniTask> OnChangeZone;

        /// <summary>
        /// These return null when nothing is subscribed. With several subscribers, only the last
        /// handler's task is returned, so awaiting it does not wait for the others.
        /// </summary>
        public UniTask? StartCity() => OnStartCity?.Invoke();
        public UniTask? OpenTorneZa() => OnTorneZa?.Invoke();
        public UniTask? ChangeZone(int zoneId) => OnChangeZone?.Invoke(zoneId);

        public UniTask LoadGangnamCityScene()
        {
            return LoadSceneAdditive("GangnamCity");
        }

        public UniTask UnloadGangnamCityScene()
        {
            return UnloadScene("GangnamCity");
        }

        public UniTask LoadTorneZaScene()
        {
            return LoadSceneAdditive("TorneZa");
        }

        public UniTask UnloadTorneZaScene()
        {
            return UnloadScene("TorneZa");
        }

        public async UniTask LoadZone(int zoneId)
        {
            await LoadSceneAdditive(GetZoneName(zoneId));
            CurrentZoneId = zoneId;
            // The id is stored before the event fires, so handlers already see the new
            // CurrentZoneId.
            ZoneChanged?.Invoke(zoneId, GetZoneName(zoneId));
        }

        public async UniTask UnloadCurrentZone()
        {
            // With no zone loaded, this looks for a scene named Zone0 and does nothing if none is
            // open.
            await UnloadScene(GetZoneName(CurrentZoneId));
            CurrentZoneId = 0;
        }

        private async UniTask UnloadScene(string sceneName)
        {
            UnloadOperation = null;
            var scene = SceneManager.GetSceneByName(sceneName);

            // A scene that is not loaded is skipped: no unload starts, UnloadOperation stays null
            // and SceneUnloaded is not raised.
            if (scene.IsValid())
            {
                UnloadOperation = SceneManager.UnloadSceneAsync(sceneName);
                await UnloadOperation;
                SceneUnloaded?.Invoke(sceneName);
            }
        }

        private async UniTask LoadSceneAdditive(string sceneName)
        {
            LoadOperation = null;
            LoadOperation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

            await LoadOperation;

            // After an additive load the newest scene is assumed to be last. Zone scenes are never
            // made active, so after loading Zone3 the city or TorneZa scene stays active.
            var lastScene = SceneManager.GetSceneAt(SceneManager.loadedSceneCount - 1);

            if (!lastScene.name.Contains("Zone"))
            {
                SceneManager.SetActiveScene(lastScene);
            }

            AdditiveSceneLoaded?.Invoke(sceneName);
        }

        private async UniTask LoadScene(string sceneName)
        {
            LoadOperation = null;
            // Single mode closes every open scene, unlike the additive loads above.
            LoadOperation = SceneManager.LoadSceneAsync(sceneName);

            await LoadOperation;

            currentSceneName = sceneName;
            SceneLoaded?.Invoke(sceneName);
        }

        private string GetZoneName(int zoneId)
        {
            // Zone names are built from the id, for example 3 gives Zone3.
            return "Zone" + zoneId;
        }
    }
}
