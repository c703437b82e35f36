/*
 * Reports special place selection to the nearest handler up the parent chain. Switching the row's
 * toggle on sends its place, and switching it off sends null.
 */
using City.Block;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using City.Zone;

namespace Ui.Map.ListMap
{
    [RequireComponent(typeof(Toggle))]
    [RequireComponent(typeof(SpecialPlaceItem))]
    public class SpecialPlaceSelectEvent : MonoBehaviour
    {
        private Toggle toggle;
        private SpecialPlaceItem specialPlaceItem;
        private void Start()
        {
            toggle = GetComponent<Toggle>();
            specialPlaceItem = GetComponent<SpecialPlaceItem>();
            toggle?.onValueChanged.AddListener((value) =>
            {
                // Null tells the handler that no place is chosen now, for example when another row
                // in the same toggle group is picked.
                if (!value)
                {
                    ExecuteEvents.ExecuteHierarchy<ISpecialPlaceSelectHandler>(gameObject, null, (x, y) => x.OnSpecialPlaceSelect(null));
                }
                else
                {
                    ExecuteEvents.ExecuteHierarchy<ISpecialPlaceSelectHandler>(gameObject, null, (x, y) => x.OnSpecialPlaceSelect(specialPlaceItem.SpecialPlace));
                }
            });
        }
    }
}
