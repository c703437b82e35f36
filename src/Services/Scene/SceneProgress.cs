/*
 * Shows a progress slider while SceneLoader changes scenes. It hides itself on Awake and reappears
 * on SceneChanging. It then runs a coroutine that maps the unload stage onto 0 to 0.5 and the load
 * stage onto 0.5 to 1, and hides again at the end.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Services.Scene
{
    public class SceneProgress : MonoBehaviour
    {
        [SerializeField] 
        private SceneLoader sceneLoader;

        [SerializeField] 
        private Slider progressSlider;

        public float Progress => progressSlider.value;
        
        private void Awake()
        {
            sceneLoader.SceneChanging += SceneChanging;
            gameObject.SetActive(false);
        }

        private void SceneChanging(SceneDetail sceneDetail)
        {
            gameObject.SetActive(true);
            // StartCoroutine needs an active object, so activation must come first. The loader
            // creates this change's operations only after raising the event, so the coroutine
            // reads them from the loader when it samples them.
            StartCoroutine(LoadingProgress());
        }

        private IEnumerator LoadingProgress()
        {
            progressSlider.value = 0;

            yield return new WaitForSeconds(0.2f);
            
            // Example: unload progress 0.6 shows 0.3. The loop ends once the slider reaches 0.5,
            // or at once when there is no unload operation, as on the first change.
            while (sceneLoader.UnloadSceneOperation != null && progressSlider.value < 0.5f)
            {
                progressSlider.value = sceneLoader.UnloadSceneOperation.progress / 2;
                
                yield return new WaitForSeconds(0.1f);
            }
            

            
            progressSlider.value = 0.5f;
            while (sceneLoader.LoadSceneOperation != null && progressSlider.value < 1)
            {
                // Example: load progress 0.4 shows 0.7. The loop stops once the slider reaches 1
                // or no load operation exists.
                progressSlider.value = 0.5f + sceneLoader.LoadSceneOperation.progress / 2;
                yield return new WaitForSeconds(0.1f);
            }

            progressSlider.value = 1;
            
            yield return new WaitForSeconds(0.2f);
            
            // Deactivating stops the coroutine's host object; the next SceneChanging activates it
            // again.
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            // The loader is an asset that outlives this object, so without unsubscribing it would
            // keep calling this destroyed component.
            sceneLoader.SceneChanging -= SceneChanging;
        }
    }
}
