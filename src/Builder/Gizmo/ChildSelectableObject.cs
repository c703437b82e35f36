/*
 * Passes a left or middle click on a child mesh up to the selection logic, and right clicks are
 * ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Builder.Gizmo
{
	public class ChildSelectableObject : MonoBehaviour, IPointerClickHandler
	{
		public void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Right)
				return;

			var selectables = transform.GetComponentsInParent<SelectableObject>();

			for (int i = 0; i < selectables.Length; i++)
			{
				var item = selectables[i];
				// For each SelectableObject found on this object or its parents, ExecuteHierarchy
				// calls OnObjectSelected on the first ISelectableObject handler in that object's
				// parent chain.
				ExecuteEvents.ExecuteHierarchy<ISelectableObject>(item.gameObject, null, (x, y) => x.OnObjectSelected(item));
			}
		}
	}
}
