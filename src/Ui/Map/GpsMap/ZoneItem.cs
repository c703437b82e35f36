/*
 * A zone button on the GPS map. Its zone id is derived from the GameObject's name and sent on
 * click to the nearest IZoneSelectHandler above it.
 */
using Core;
using City.Zone;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ui.Map.GpsMap
{
    [RequireComponent(typeof(Button))]
    public class ZoneItem : MonoBehaviour
    {
        public int ZoneId
        {
            get
            {
                // A name containing "1-4" maps straight to zone 1 without parsing.
                if (name.Contains("1-4")) return 1;

                // All digits in the name are joined and used as a group id, so "Group 12" gives
                // 12; a name with no digits makes int.Parse throw.
                return Utilities.GroupIdToZoneId(int.Parse(Regex.Replace(name, @"\D", "")));
            }
        }

        private void Start()
        {
            GetComponent<Button>().onClick.AddListener(Clicked);
        }

        public void Clicked()
        {
            ExecuteEvents.ExecuteHierarchy<ListMap.IZoneSelectHandler>(gameObject, null, (x, y) => x.OnZoneSelect(ZoneId));
        }
    }
}
