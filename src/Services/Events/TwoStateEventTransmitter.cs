/*
 * Keeps an on/off flag in an asset and announces each switch. Activate and Deactivate set isActive
 * before invoking their own UnityEvent and C# event, so listeners already read the new IsActive.
 * Because isActive is serialized, its value stays with the asset rather than with any scene
 * object.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
namespace Services.Events
{
    [CreateAssetMenu(fileName = "Event", menuName = "Services/Events/TwoStateEventTransmitter")]
    public class TwoStateEventTransmitter : ScriptableObject
    {
        [SerializeField] 
        private bool debug;

        [SerializeField] 
        private UnityEvent UnityActivated;
        [SerializeField]
        private UnityEvent UnityDeactivated;
        

        public event Action Activated;
        public event Action Deactivated;
        
        [SerializeField] 
        private bool isActive;

        public bool IsActive => isActive;
        
        public void Activate()
        {
            // Neither method checks the current state, so activating twice fires Activated twice.
            isActive = true;
            UnityActivated?.Invoke();
            Activated?.Invoke();

            if (debug) Debug.Log($"{name} -> activated.");
        }

        public void Deactivate()
        {
            isActive = false;
            UnityDeactivated?.Invoke();
            Deactivated?.Invoke();
            
            if (debug) Debug.Log($"{name} -> deactivated.");
        }
    }
}
