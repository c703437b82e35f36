/*
 * Relays Unity's trigger enter and exit callbacks on this GameObject as C# events, so other
 * objects can react without their own collider scripts.
 */
using System;
using UnityEngine;

namespace TorneZa.Utility {
    public class TriggerEventListener : MonoBehaviour {
        public event Action<Collider> OnTriggerEnterEvent;
        public event Action<Collider> OnTriggerExitEvent;

        void OnTriggerEnter(Collider other) {
            // The null-conditional call makes a trigger with no subscribers a no-op.
            OnTriggerEnterEvent?.Invoke(other);
        }

        void OnTriggerExit(Collider other) {
            OnTriggerExitEvent?.Invoke(other);
        }
    }
}
