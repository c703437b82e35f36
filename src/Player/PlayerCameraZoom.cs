/*
 * Zoom input changes the follow camera's distance, clamped to [min, max]. It is ignored while the
 * mouse is outside the screen.
 */
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Player {
    public class PlayerCameraZoom : MonoBehaviour {
        [SerializeField]
        private CinemachineThirdPersonFollow cinemachineThirdPersonFollow;
        [SerializeField]
        private float speed;
        [SerializeField]
        private float max;
        [SerializeField]
        private float min;

        private void OnZoom(InputValue value) {
            if (!Core.Utilities.IsMouseInsideScreen())
                return;

            float zoom = value.Get<float>();

            // Positive input moves the camera away. For example, zoom 120 with speed 0.5 at 0.016
            // s adds 0.96.
            cinemachineThirdPersonFollow.CameraDistance += zoom * speed * Time.deltaTime;
            cinemachineThirdPersonFollow.CameraDistance = Mathf.Clamp(cinemachineThirdPersonFollow.CameraDistance, min, max);
        }
    }
}
