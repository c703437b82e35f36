/*
 * Event asset that sends one Vector2 to its listeners on Raise.
 */
using UnityEngine;

namespace Services.Events
{
    [CreateAssetMenu(fileName = "Event", menuName = "Services/Events/Vector2Event")]
    public class Vector2Event : EventTransmitterBase<Vector2>
    {
    }
}
