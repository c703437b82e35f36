/*
 * Stores one or two values in a ScriptableObject asset so objects can share them through the
 * asset. Change writes the new values, notifies the listeners wired in the inspector first and the
 * code subscribers second, then logs when debug is set. The value is written before any listener
 * runs, so a listener reading Value sees the new one.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Services.Data
{
    public abstract class DataHolderBase<T> : ScriptableObject
    {
        [SerializeField] 
        private bool debug;

        [SerializeField] 
        private T value;

        [SerializeField] 
        private UnityEvent<T> UnityValueChanged;
        
        public event Action<T> ValueChanged;

        public T Value => value;


        public void Change(T value)
        {
            // There is no equality check, so calling Change with the same value still fires both
            // events.
            this.value = value;
            UnityValueChanged?.Invoke(value);
            ValueChanged?.Invoke(value);
            
            if (debug) Debug.Log($"{name} -> {value}");
        }
    }
    
    public abstract class DataHolderBase<T1, T2> : ScriptableObject
    {
        [SerializeField] 
        private bool debug;

        [SerializeField] 
        private T1 value1;
        
        [SerializeField]
        private T2 value2;
        

        [SerializeField] 
        private UnityEvent<T1, T2> UnityValueChanged;
        
        public event Action<T1, T2> ValueChanged;

        public T1 Value1 => value1;
        public T2 Value2 => value2;


        public void Change(T1 value1, T2 value2)
        {
            // The two values are written together before either event, so listeners never see one
            // updated without the other.
            this.value1 = value1;
            this.value2 = value2;
            UnityValueChanged?.Invoke(value1, value2);
            ValueChanged?.Invoke(value1, value2);
            
            if (debug) Debug.Log($"{name} -> {value1} , {value2}");
        }
    }
}
