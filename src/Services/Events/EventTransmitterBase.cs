/*
 * Event assets that carry one or two typed arguments and serve as shared channels between objects
 * that hold no reference to each other. Raise hands the arguments to the serialized UnityEvent
 * first and to the Happened subscribers second. Nothing is stored, so a listener added after a
 * Raise never receives that earlier value, unlike DataHolderBase.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Services.Events
{
    public abstract class EventTransmitterBase<T> : ScriptableObject
    {
        [SerializeField] 
        private bool debug;

        [SerializeField] 
        private UnityEvent<T> UnityHappened;

        public event Action<T> Happened;

        public void Raise(T input)
        {
            UnityHappened?.Invoke(input);
            Happened?.Invoke(input);
            
            if (debug) Debug.Log($"{name} -> {input} event raised.");
        }
    }
    
    public abstract class EventTransmitterBase<T1, T2> : ScriptableObject
    {
        [SerializeField] 
        private bool debug;

        [SerializeField] 
        private UnityEvent<T1, T2> UnityHappened;

        public event Action<T1, T2> Happened;

        public void Raise(T1 input1, T2 input2)
        {
            UnityHappened?.Invoke(input1, input2);
            Happened?.Invoke(input1, input2);
            
            if (debug) Debug.Log($"{name} -> {input1} , {input2} event raised.");
        }
    }

   
}
