/*
 * When a zone row's toggle turns on, sends its zone id up the parent chain to the nearest
 * IZoneSelectHandler, such as LandGenerator, which rebuilds the land list for that zone. Turning
 * the toggle off sends nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Ui.Map.ListMap
{
    [RequireComponent(typeof(Toggle))]
    [RequireComponent(typeof(ZoneItem))]
    public class ZoneSelectEvent : MonoBehaviour
    {
        private Toggle toggle;
        private ZoneItem zoneItem;
        private void Start()
        {
            toggle = GetComponent<Toggle>();
            zoneItem = GetComponent<ZoneItem>();
            toggle?.onValueChanged.AddListener((value) =>
            {
                if(value)
                {
                    ExecuteEvents.ExecuteHierarchy<IZoneSelectHandler>(gameObject, null, (x, y) => x.OnZoneSelect(zoneItem.ZoneId));
                }
            });
        }
    }
}
