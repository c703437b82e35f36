/*
 * Extension helpers for UI input. One adds a callback to an EventTrigger for a given event type.
 * The others read a pointer id from Input System pointer data.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;

namespace Services
{
    public static class Utility
    {
        public static void AddEventTriggerListener(this EventTrigger trigger, EventTriggerType eventType, Action<BaseEventData> callback)
        {
            // Each call appends a new entry, so registering the same callback twice makes it run
            // twice.
            var entry = new EventTrigger.Entry { eventID = eventType, callback = new EventTrigger.TriggerEvent() };
            entry.callback.AddListener(new UnityEngine.Events.UnityAction<BaseEventData>(callback));
            trigger.triggers.Add(entry);
        }
        public static int GetTouchId(this PointerEventData eventData)
        {
            // A null result, from pointer data that is not ExtendedPointerEventData, makes the
            // property access below throw.
            var extendedPointerEventData = eventData.GetExtendedPointerEventData();
            // Mouse or pen returns the InputButton index (left 0, right 1, middle 2), and touch
            // returns touchId, so ids from the two sources can overlap.
            return extendedPointerEventData.pointerType == UIPointerType.MouseOrPen ? 
                (int)extendedPointerEventData.button : 
                extendedPointerEventData.touchId;
        }
        public static ExtendedPointerEventData GetExtendedPointerEventData(this PointerEventData eventData)
        {
            // The as cast yields null instead of throwing for other pointer data types.
            return eventData as ExtendedPointerEventData;
        }
    }
}
