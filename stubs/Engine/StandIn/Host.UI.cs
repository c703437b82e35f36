// Stand-in host for the UI: what the player's pointer does to the UI and to objects under the pointer
// (the event system's input module), and what the editor wires (persistent event listeners).
// Used only by the example and the tests.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
using InputButton = UnityEngine.EventSystems.PointerEventData.InputButton;

namespace StandIn
{
    public static partial class Host
    {
        /// <summary>Sets whether the pointer is over a UI object (EventSystem.IsPointerOverGameObject).</summary>
        public static void SetPointerOverUI(bool over) => EventSystem.pointerOverUI = over;

        /// <summary>Presses the pointer on target: a press away from the selected object deselects it, then
        /// the nearest IPointerDownHandler from target up its parents gets it. Returns that object or null.</summary>
        public static GameObject PointerDown(GameObject target, InputButton button = InputButton.Left, Vector2 position = default)
        {
            if (!PointerReaches(target)) return null;
            EventSystem eventSystem = EventSystem.current;
            if (eventSystem != null && ExecuteEvents.GetEventHandler<ISelectHandler>(target) != eventSystem.currentSelectedGameObject) eventSystem.SetSelectedGameObject(null);
            PointerEventData data = PointerData(button, position);
            return ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(target, data, (handler, _) => handler.OnPointerDown(data));
        }

        /// <summary>Releases the pointer on target: the nearest IPointerUpHandler from target up gets it.</summary>
        public static GameObject PointerUp(GameObject target, InputButton button = InputButton.Left, Vector2 position = default)
        {
            if (!PointerReaches(target)) return null;
            PointerEventData data = PointerData(button, position);
            return ExecuteEvents.ExecuteHierarchy<IPointerUpHandler>(target, data, (handler, _) => handler.OnPointerUp(data));
        }

        /// <summary>Sends a click to target: the nearest IPointerClickHandler from target up gets it.</summary>
        public static GameObject PointerClick(GameObject target, InputButton button = InputButton.Left, Vector2 position = default)
        {
            if (!PointerReaches(target)) return null;
            PointerEventData data = PointerData(button, position);
            return ExecuteEvents.ExecuteHierarchy<IPointerClickHandler>(target, data, (handler, _) => handler.OnPointerClick(data));
        }

        /// <summary>The pointer enters target: every object from target up its parents gets IPointerEnterHandler.</summary>
        public static bool PointerEnter(GameObject target, Vector2 position = default)
        {
            if (!PointerReaches(target)) return false;
            PointerEventData data = PointerData(InputButton.Left, position);
            bool handled = false;
            for (Transform t = target.transform; t != null; t = t.parent) handled |= ExecuteEvents.Execute<IPointerEnterHandler>(t.gameObject, data, (handler, _) => handler.OnPointerEnter(data));
            return handled;
        }

        /// <summary>The pointer leaves target: every object from target up its parents gets IPointerExitHandler.</summary>
        public static bool PointerExit(GameObject target, Vector2 position = default)
        {
            if (target == null || !target.activeInHierarchy) return false;
            PointerEventData data = PointerData(InputButton.Left, position);
            bool handled = false;
            for (Transform t = target.transform; t != null; t = t.parent) handled |= ExecuteEvents.Execute<IPointerExitHandler>(t.gameObject, data, (handler, _) => handler.OnPointerExit(data));
            return handled;
        }

        /// <summary>A full click on target: pointer down, up, then click. Returns the object that took the click, or null.</summary>
        public static GameObject ClickObject(GameObject target, InputButton button = InputButton.Left, Vector2 position = default)
        {
            PointerDown(target, button, position);
            PointerUp(target, button, position);
            return PointerClick(target, button, position);
        }

        /// <summary>Clicks a button with the left button; its onClick runs (and true is returned) when it is active and interactable.</summary>
        public static bool ClickButton(Button button)
        {
            bool clicks = PointerReaches(button.gameObject) && button.IsActive() && button.IsInteractable();
            ClickObject(button.gameObject);
            return clicks;
        }

        /// <summary>Wires a persistent listener as the editor does: target's method by name, called with the
        /// event's arguments (or none). Instantiate copies it with target remapped into the clone.</summary>
        public static void AddPersistentListener(UnityEventBase unityEvent, Object target, string methodName) => unityEvent.AddPersistentCall(target, methodName);

        /// <summary>Wires a persistent listener with a string argument set in the editor, which the method gets in place of the event's.</summary>
        public static void AddPersistentListener(UnityEventBase unityEvent, Object target, string methodName, string argument) => unityEvent.AddPersistentCall(target, methodName, argument);

        /// <summary>The screen point (for a screen-space overlay canvas) of the middle of a link's first character.</summary>
        public static Vector2 LinkScreenPoint(TMP_Text text, int linkIndex) => text.rectTransform.TransformPoint(text.CharacterCentre(text.textInfo.linkInfo[linkIndex].firstCharacterIndex));

        /// <summary>The pointer reaches an active object that no canvas group above it keeps from raycasts.</summary>
        private static bool PointerReaches(GameObject target) => target != null && target.activeInHierarchy && CanvasGroup.Allows(target, true);

        private static PointerEventData PointerData(InputButton button, Vector2 position) => new ExtendedPointerEventData(EventSystem.current)
        {
            pointerType = UIPointerType.MouseOrPen,
            button = button,
            position = position
        };
    }
}
