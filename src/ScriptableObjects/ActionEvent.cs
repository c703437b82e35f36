/*
 * Asset that acts as a parameterless event channel: Raise calls every current OnEventRaised
 * subscriber, and does nothing when there are none.
 */
using UnityEngine;

namespace ScriptableObjects
{
    [CreateAssetMenu(menuName = "ScriptableObjects/Events/ActionEvent", fileName = "ActionEvent")]

    public class ActionEvent : ScriptableObject
    {
        public event System.Action OnEventRaised;

        public void Raise()
        {
            OnEventRaised?.Invoke();
        }
    }
}
