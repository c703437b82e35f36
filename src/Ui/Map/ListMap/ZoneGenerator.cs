/*
 * When the component starts, builds one zone row for each distinct zone, reading the group ids of
 * all loaded blocks in ascending order.
 */
using City.Block;
using Core;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

namespace Ui.Map.ListMap
{
    public class ZoneGenerator : MonoBehaviour
    {
        [SerializeField] private Blocks blocks;
        [SerializeField] private Transform contentParent;
        [SerializeField] private ZoneItem zoneListItemPrefab;
        [SerializeField] private ToggleGroup zoneToggleGroup;

        public List<ZoneItem> ZoneItems { get; private set; } = new List<ZoneItem>();

        private void Start()
        {
            var groups = blocks.BlocksDto.Select(x => x.Value.Group).Distinct().OrderBy(x => x);
            foreach(var group in groups)
            {
                AddItem(group);
            }
        }

        public void AddItem(int group)
        {
            // If several group ids map to one zone, only the first, lowest group makes a row, and
            // its icon is the one shown. For example, if groups 4 and 5 map to the same zone,
            // group 4 makes the row and group 5 is skipped.
            if(ZoneItems.Any(x => x.ZoneId == group.GroupIdToZoneId()))
            {
                return;
            }

            var zoneItem = Instantiate(zoneListItemPrefab, contentParent);
            zoneItem.Fill(blocks, group);
            zoneItem.SetToggleGroup(zoneToggleGroup);
            ZoneItems.Add(zoneItem);
        }
    }
}
