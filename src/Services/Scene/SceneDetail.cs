/*
 * Asset naming one scene for SceneLoader, which unloads, loads and activates scenes by this
 * SceneName string.
 */
using Services.Attributes;
using UnityEngine;

namespace Services.Scene
{
    [CreateAssetMenu(fileName = "SceneDetail", menuName = "Services/Scene/SceneDetail")]
    public class SceneDetail : ScriptableObject
    {
        [Scene]
        [SerializeField] 
        private string sceneName;
        
        public string SceneName => sceneName;
    }
}
