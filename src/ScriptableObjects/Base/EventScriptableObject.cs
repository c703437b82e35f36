/*
 * Generic event-channel asset: Raise passes its item to every OnEventRaised subscriber, and does
 * nothing when none exist.
 */
using System;
using UnityEngine;

namespace ScriptableObjects.Base
{
    public class EventScriptableObject<T> : ScriptableObject
    {
        public event Action<T> OnEventRaised;

        public void Raise(T item)
        {
            OnEventRaised?.Invoke(item);
        }
    }
}
