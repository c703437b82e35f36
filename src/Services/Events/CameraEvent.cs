/*
 * Event asset whose Raise passes a Camera to inspector and code listeners.
 */
using UnityEngine;

namespace Services.Events
{
    [CreateAssetMenu(fileName = "Event", menuName = "Services/Events/CameraEvent")]
    public class CameraEvent : EventTransmitterBase<Camera>
    {
    }
}
