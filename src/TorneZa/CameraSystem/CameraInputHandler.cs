/*
 * Switches the focus camera's input off while building, unless advanced mode is active, and back
 * on otherwise. It reacts only when the building flag changes.
 */
using UnityEngine;
using ScriptableObjects;
using RTG;

namespace TorneZa.CameraSystem
{
    public class CameraInputHandler : MonoBehaviour
    {
        [SerializeField] private BoolVariable isBuilding;
        [SerializeField] private BoolVariable isAdvancedModeActive;

        void OnEnable()
        {
            isBuilding.OnValueChanged += HandleIsBuilding;
        }

        void OnDisable()
        {
            isBuilding.OnValueChanged -= HandleIsBuilding;
        }

        /// <summary>
        /// Advanced mode is read at the moment building changes, so changing the advanced-mode flag
        /// alone does not update the camera.
        /// </summary>
        private void HandleIsBuilding(bool isBuilding)
        {
            if(isBuilding && !isAdvancedModeActive.Value)
            {
                MonoSingleton<RTFocusCamera>.Get.Settings.CanProcessInput = false;
                return;
            }

            MonoSingleton<RTFocusCamera>.Get.Settings.CanProcessInput = true;
        }
    }
}
