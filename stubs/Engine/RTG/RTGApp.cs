// Stand-in for RTG's app object, its focus camera and its scene grid: whether the gizmo plugin runs,
// the camera it works with and whether that camera takes input, and the grid's rotation.
using System;
using UnityEngine;

namespace RTG
{
    public class RTGApp : MonoSingleton<RTGApp>
    {
        [SerializeField] private bool isPluginActive = true;

        /// <summary>While false, gizmos take no hover and no drag.</summary>
        public bool IsPluginActive => isPluginActive;

        public void SetPluginActive(bool isActive) => isPluginActive = isActive;
    }

    [Serializable]
    public class FocusCameraSettings
    {
        public bool CanProcessInput = true;
    }

    public class RTFocusCamera : MonoSingleton<RTFocusCamera>
    {
        [SerializeField] private FocusCameraSettings settings = new FocusCameraSettings();
        [SerializeField] private Camera targetCamera;

        public FocusCameraSettings Settings => settings;

        public void SetTargetCamera(Camera camera) => targetCamera = camera;
    }

    [Serializable]
    public class SceneGridSettings
    {
        public Vector3 RotationAngles;
    }

    public class RTSceneGrid : MonoSingleton<RTSceneGrid>
    {
        [SerializeField] private SceneGridSettings settings = new SceneGridSettings();

        public SceneGridSettings Settings => settings;
    }
}
