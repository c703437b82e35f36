/*
 * Tracks whether a collider is inside this object's trigger and reports each enter and exit twice:
 * first to the UnityAction fields, then to the C# events.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Core
{
    public class ColliderEvents : MonoBehaviour
    {
        public UnityAction onEnter;
        public UnityAction onExit;

        private bool isPlayerInside;

        public bool IsPlayerInside => this.isPlayerInside;

        private void OnTriggerEnter(Collider other)
        {
            // Set for any collider without checking other, so one exit clears it even while
            // another collider is still inside.
            this.isPlayerInside = true;

            this.onEnter?.Invoke();
            this.Enter?.Invoke();
        }

        private void OnTriggerExit(Collider other)
        {
            this.isPlayerInside = false;
            
            this.onExit?.Invoke();
            this.Exit?.Invoke();
        }
        
        public event Action Enter;
        public event Action Exit;
    }
}
