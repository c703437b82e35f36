/*
 * Switches between additively loaded scenes, one change at a time. ChangeScene raises
 * SceneChanging and unloads the current scene if there is one, and only when that finishes does it
 * start loading the next scene. When loading finishes it activates the new scene, records it as
 * CurrentScene, calls the caller's callback, raises SceneChanged and clears the busy flag. The
 * exposed AsyncOperations let progress displays poll each stage.
 */
using System;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

namespace Services.Scene
{
    using UnityEngine;
    
    [CreateAssetMenu(fileName = "SceneLoader", menuName = "Services/Scene/SceneLoader")]
    public class SceneLoader : ScriptableObject
    {
        public SceneDetail CurrentScene { get; private set; }
        public AsyncOperation UnloadSceneOperation { get; private set; }
        public AsyncOperation LoadSceneOperation { get; private set; }

        public  event Action<SceneDetail> SceneChanging;
        public event Action<SceneDetail> SceneChanged;

        private bool sceneChangeInProgress;

        /// <summary>
        /// Resets the runtime state when the asset is enabled, so no scene or busy flag carries
        /// over from an earlier run.
        /// </summary>
        private void OnEnable()
        {
            CurrentScene = null;
            LoadSceneOperation = null;
            UnloadSceneOperation = null;
            sceneChangeInProgress = false;
        }

        public void ChangeScene(SceneDetail sceneDetail, Action onFinished = null)
        {
            // A request made while a change is running is dropped without queuing, and its
            // onFinished is never called.
            if (sceneChangeInProgress) return;
            
            SceneChanging?.Invoke(sceneDetail);
            
            sceneChangeInProgress = true;

            Action loadFinished = () =>
            {
                CurrentScene = sceneDetail;
                // SetActiveScene needs the scene to be loaded already, so this runs only from the
                // load completion callback.
                SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneDetail.SceneName));
                onFinished?.Invoke();
                SceneChanged?.Invoke(sceneDetail);
                // The busy flag is cleared last, so a ChangeScene made from onFinished or from a
                // SceneChanged handler is ignored.
                sceneChangeInProgress = false;
            };

            Action loadScene = () =>
            {
                LoadSceneOperation = LoadScene(sceneDetail, loadFinished);
            };

            // On the first change there is no CurrentScene, so loading starts at once and
            // UnloadSceneOperation keeps its value, which is null after OnEnable.
            if (CurrentScene != null)
            {
                UnloadSceneOperation = UnloadScene(CurrentScene, loadScene);
            }
            else
            {
                loadScene?.Invoke();
            }
        }

        private AsyncOperation UnloadScene(SceneDetail sceneDetail, Action onFinished)
        {
            var unloadSceneOperation = SceneManager.UnloadSceneAsync(sceneDetail.SceneName);

            unloadSceneOperation.completed += (unloadSceneOperation) =>
            {
                onFinished?.Invoke();
            };

            return unloadSceneOperation;

        }

        private AsyncOperation LoadScene(SceneDetail sceneDetail, Action onFinished)
        {
            var loadSceneOperation = SceneManager.LoadSceneAsync(sceneDetail.SceneName, LoadSceneMode.Additive);
            
            loadSceneOperation.completed += (loadSceneOperation) =>
            {
                onFinished?.Invoke();
            };

            return loadSceneOperation;
        }

        
    }
}
