// Stand-in for UnityEngine.EventSystems.EventTrigger: a list of entries (event type and callback);
// each pointer event the object receives invokes the callbacks of the entries of that type.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Only the five pointer types exist here; Unity's enum goes on with drag, drop, scroll,
    /// select, submit, cancel and more, and EventTrigger handles each.
    /// </summary>
    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1,
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4
    }

    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] private List<Entry> m_Delegates = new List<Entry>();

        public List<Entry> triggers
        {
            get => m_Delegates;
            set => m_Delegates = value;
        }

        private void Run(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in m_Delegates.ToArray())
            {
                if (entry.eventID == id) entry.callback?.Invoke(eventData);
            }
        }

        public void OnPointerEnter(PointerEventData eventData) => Run(EventTriggerType.PointerEnter, eventData);

        public void OnPointerExit(PointerEventData eventData) => Run(EventTriggerType.PointerExit, eventData);

        public void OnPointerDown(PointerEventData eventData) => Run(EventTriggerType.PointerDown, eventData);

        public void OnPointerUp(PointerEventData eventData) => Run(EventTriggerType.PointerUp, eventData);

        public void OnPointerClick(PointerEventData eventData) => Run(EventTriggerType.PointerClick, eventData);
    }
}
