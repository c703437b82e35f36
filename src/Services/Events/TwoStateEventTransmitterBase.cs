/*
 * Typed form of the two-state transmitter. Instead of a bool it stores whatever T value each call
 * passes, and the method called, Activate or Deactivate, decides which pair of listeners runs.
 * State is written first, so listeners see it updated.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Services.Events
{
    public abstract class TwoStateEventTransmitterBase<T> : ScriptableObject
    {
        [SerializeField] 
        private bool debug;
        [SerializeField] 
        private UnityEvent<T> UnityActivated;
        [SerializeField]
        private UnityEvent<T> UnityDeactivated;
        

        public event Action<T> Activated;
        public event Action<T> Deactivated;
        
        [SerializeField] 
        private T state;

        public T State => state;
        
        
        public void Activate(T state)
        {
            this.state = state;
            UnityActivated?.Invoke(state);
            Activated?.Invoke(state);

            if (debug) Debug.Log($"{name} -> activated.");
        }

        public void Deactivate(T state)
        {
            // Deactivate also stores its argument, so State always holds the value of the last
            // call of either kind.
            this.state = state;
            UnityDeactivated?.Invoke(state);
            Deactivated?.Invoke(state);
            
            if (debug) Debug.Log($"{name} -> deactivated.");
        }
    }
}
