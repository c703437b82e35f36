/*
 * Turns a land list item's toggle into a land selection. When the toggle switches on, the item's
 * block goes to the nearest ILandSelectHandler found walking up from this object. Switching off
 * sends nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ui.LandView
{
    [RequireComponent(typeof(Toggle))]
    [RequireComponent(typeof(LandListItem))]
    public class LandSelectEvent : MonoBehaviour
    {
        private Toggle toggle;
        private LandListItem landListItem;

        private void Start()
        {
            toggle = GetComponent<Toggle>();
            landListItem = GetComponent<LandListItem>();
            toggle?.onValueChanged.AddListener(value =>
            {
                if (value)
                {
                    ExecuteEvents.ExecuteHierarchy<ILandSelectHandler>(gameObject, null, (x, y) => x.OnLandSelect(landListItem.BlockDto));
                }
            });
        }
    }
}
