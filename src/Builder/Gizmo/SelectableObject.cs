/*
 * Handles non-right clicks on this object. It raises OnSelected, then sends OnObjectSelected to
 * every ISelectableObject component on the active objects of this object's scene. Right clicks are
 * ignored before either step. The pointer down and up handlers are empty.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace Builder.Gizmo
{
    public class SelectableObject : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        public event Action<SelectableObject> OnSelected;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                return;
            }
            if (OnSelected != null)
            {
                OnSelected(this);
            }
            // GetComponentsInChildren skips inactive objects by default. ExecuteEvents.Execute
            // calls the delegate only on components that implement ISelectableObject, so other
            // objects are passed over.
            foreach (GameObject root in gameObject.scene.GetRootGameObjects())
            {
                foreach (Transform child in root.GetComponentsInChildren<Transform>())
                {
                    ExecuteEvents.Execute(child.gameObject, null, delegate (ISelectableObject x, BaseEventData y) {
                        x.OnObjectSelected(this);
                    });
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData) { }
        public void OnPointerUp(PointerEventData eventData) { }
    }
}
