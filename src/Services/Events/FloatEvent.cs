/*
 * Event asset that passes one float through EventTransmitterBase's Raise.
 */
using UnityEngine;

namespace Services.Events
{
    [CreateAssetMenu(fileName = "Event", menuName = "Services/Events/FloatEvent")]
    public class FloatEvent : EventTransmitterBase<float>
    {
    }
}
