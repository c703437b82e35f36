// Stand-in for the Input System's UI pointer event data: a PointerEventData that also says which
// kind of pointer sent it and, for touches, the touch id.
using UnityEngine.EventSystems;

namespace UnityEngine.InputSystem.UI
{
    public enum UIPointerType
    {
        None,
        MouseOrPen,
        Touch
    }

    public class ExtendedPointerEventData : PointerEventData
    {
        public ExtendedPointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public UIPointerType pointerType { get; set; }

        public int touchId { get; set; }
    }
}
