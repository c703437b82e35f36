// Stand-in for UnityEngine.EventSystems' EventSystem, UIBehaviour, event data and PhysicsRaycaster:
// the current event system, whether the pointer is over UI (set by the host), and the selected
// object with its select/deselect events.
using System.Collections.Generic;
using StandIn;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components. OnEnable is here because scripts override it (base.OnEnable()).</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable()
        {
        }

        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();
        internal static bool pointerOverUI;
        private GameObject selected;

        static EventSystem()
        {
            Loop.Reset += () =>
            {
                systems.Clear();
                pointerOverUI = false;
            };
        }

        /// <summary>The first enabled event system.</summary>
        public static EventSystem current => systems.Count > 0 ? systems[0] : null;

        /// <summary>True while SetSelectedGameObject is sending its deselect and select events.</summary>
        public bool alreadySelecting { get; private set; }

        public GameObject currentSelectedGameObject => selected;

        /// <summary>Whether the pointer is over a UI object, as the host set it.</summary>
        public bool IsPointerOverGameObject() => pointerOverUI;

        /// <summary>Deselects the selected object and selects the given one, sending IDeselectHandler and ISelectHandler.</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (alreadySelecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            alreadySelecting = true;
            try
            {
                if (selected == this.selected) return;
                var data = new BaseEventData(this);
                GameObject previous = this.selected;
                this.selected = selected;
                if (previous != null) ExecuteEvents.Execute<IDeselectHandler>(previous, data, (handler, d) => handler.OnDeselect(d));
                if (selected != null) ExecuteEvents.Execute<ISelectHandler>(selected, data, (handler, d) => handler.OnSelect(d));
            }
            finally
            {
                alreadySelecting = false;
            }
        }

        internal override void OnStandInEnable()
        {
            if (!systems.Contains(this)) systems.Add(this);
        }

        internal override void OnStandInDisable() => systems.Remove(this);

        internal override void OnStandInDestroy() => systems.Remove(this);
    }

    public class BaseEventData
    {
        /// <summary>The event data of the given event system (the stand-in keeps no more than the data's own fields).</summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public InputButton button { get; set; }

        public Vector2 position { get; set; }
    }

    /// <summary>Marks a camera whose 3D objects receive pointer events; the host sends those events to the objects.</summary>
    public class PhysicsRaycaster : UIBehaviour
    {
    }
}
