/*
 * While the lock input is held, vertical look input changes the third-person follow's vertical arm
 * length, clamped to [min, max].
 */
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Player {
    public class PlayerCameraXRotation : MonoBehaviour {
        [SerializeField]
        private CinemachineThirdPersonFollow cinemachineThirdPersonFollow;
        [SerializeField]
        private float speed;
        [SerializeField]
        private float max;
        [SerializeField]
        private float min;
        private bool hold;

        private void OnLook(InputValue value) {
            float y = value.Get<Vector2>().y;

            // Ignores input smaller than 0.01. For example, y = 2 with speed 1 at 0.02 s per frame
            // shortens the arm by 0.04.
            if (!hold || Mathf.Abs(y) < 0.01F)
                return;

            cinemachineThirdPersonFollow.VerticalArmLength -= y * speed * Time.deltaTime;
            cinemachineThirdPersonFollow.VerticalArmLength = Mathf.Clamp(cinemachineThirdPersonFollow.VerticalArmLength, min, max);
        }

        private void OnLock(InputValue value) {
            // hold follows the pressed state of the latest lock message.
            hold = value.isPressed;
        }
    }
}
