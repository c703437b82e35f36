/*
 * Event asset with no arguments. Raise calls the inspector-wired listeners, then the subscribers
 * to Happened, then logs when debug is set. It keeps no state, so raising with no listeners does
 * nothing.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Services.Events
{
    [CreateAssetMenu(fileName = "Event", menuName = "Services/Events/EventTransmitter")]
    public class EventTransmitter : ScriptableObject
    {
        [SerializeField] 
        private bool debug;

        [SerializeField] 
        private UnityEvent UnityHappened;

        public event Action Happened;

        public void Raise()
        {
            UnityHappened?.Invoke();
            Happened?.Invoke();
            if (debug) Debug.Log($"{name} -> event raised.");
        }
    }
}
