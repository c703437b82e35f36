/*
 * Switches Unity logging off at startup, then flips it on or off each time the serialized input
 * action is performed.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Main
{
    public class DebugStatus : MonoBehaviour
    {
        [SerializeField] InputAction action;

        void Awake()
        {
            action.Enable();
            action.performed += ChangeDebugStatus;
            Debug.unityLogger.logEnabled = false;
        }

        private void ChangeDebugStatus(InputAction.CallbackContext obj)
        {
            Debug.unityLogger.logEnabled = !Debug.unityLogger.logEnabled;
            // Logged after the flip, so it only appears when this press turned logging on.
            Debug.Log("debug status changed");
        }
    }
}
