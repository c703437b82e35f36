/*
 * Event-system receiver handed the SelectableObject that was selected, reached through
 * ExecuteEvents.
 */
using UnityEngine.EventSystems;

namespace Builder.Gizmo
{
    public interface ISelectableObject : IEventSystemHandler
    {
        void OnObjectSelected(SelectableObject selectableObject);
    }
}
