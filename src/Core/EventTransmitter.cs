/*
 * Scriptable-object event channels that raise a signal with zero, one or two values, passing it
 * first to listeners wired in the inspector and then to listeners subscribed in code.
 */
using UnityEngine;

namespace Core
{
    [CreateAssetMenu(fileName = "Event", menuName = "Ultraverse/Core/Events/EventTransmitter")]
    public class EventTransmitter : BaseScriptableObject
    {
        [SerializeField]
        private UnityEngine.Events.UnityEvent UnityHappened;

        public event System.Action Happened;

        public void Raise()
        {
            // Inspector-wired listeners run before code subscribers. With neither present, the
            // null checks skip both calls and only the log line runs.
            UnityHappened?.Invoke();
            Happened?.Invoke();

            LogInformation(name + " -> event raised.");
        }
    }

    /// <summary>
    /// Abstract, so each usable asset type is a subclass that fixes T.
    /// </summary>
    public abstract class EventTransmitterBase<T> : BaseScriptableObject
    {
        [SerializeField]
        private bool debug = false;
        
        [SerializeField]
        private UnityEngine.Events.UnityEvent<T> UnityHappened;

        public event System.Action<T> Happened;

        public void Raise(T input)
        {
            UnityHappened?.Invoke(input);
            Happened?.Invoke(input);

            // The interpolation formats the value with its ToString, so a null input leaves an
            // empty slot in the message.
            LogInformation($"{name} -> {input} event raised.");
        }
    }

    public abstract class EventTransmitterBase<T1, T2> : BaseScriptableObject
    {
        [SerializeField]
        private bool debug = false;
        
        [SerializeField]
        private UnityEngine.Events.UnityEvent<T1, T2> UnityHappened;

        public event System.Action<T1, T2> Happened;

        public void Raise(T1 input1, T2 input2)
        {
            UnityHappened?.Invoke(input1, input2);
            Happened?.Invoke(input1, input2);

            LogInformation($"{name} -> {input1} , {input2} event raised.");
        }
    }
}
