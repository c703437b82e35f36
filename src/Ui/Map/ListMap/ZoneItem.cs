/*
 * Shows one zone row with its "Zone N" label and the icon of the group it was built from. It keeps
 * the zone id for ZoneSelectEvent to send.
 */
using City.Block;
using Core;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Ui.Map.ListMap
{
    [RequireComponent(typeof(Toggle))]
    public class ZoneItem : MonoBehaviour
    {
        public int ZoneId { get; private set; }
        [SerializeField] private TextMeshProUGUI zoneLabel;
        [SerializeField] private Image icon;

        public void Fill(Blocks blocks, int groupId)
        {
            ZoneId = groupId.GroupIdToZoneId();
            zoneLabel.text = string.Format("Zone {0}", ZoneId);
            icon.sprite = blocks.GetGroupIcon(groupId);
        }

        public void SetToggleGroup(ToggleGroup toggleGroup)
        {
            GetComponent<Toggle>().group = toggleGroup;
        }
    }
}
