/*
 * Links a comma-separated list of group ids to the block prefab, map item and size used for those
 * groups.
 */
using System;
using System.Linq;
using UnityEngine;

namespace City.Block
{
    [Serializable]
    public class BlockGroupPrefab
    {
        [field: SerializeField, Multiline(2)] public string GroupIdsCSV { get; private set; }

        [field: SerializeField] public BlockDetail Prefab { get; private set; }
        [field: SerializeField] public Ui.Map.GpsMap.LandItem MapPrefab { get; private set; }
        [field: SerializeField] public string Size { get; private set; }

        /// <summary>
        /// Parsed again on each access: "1,4,7" gives [1, 4, 7], and a non-numeric entry throws.
        /// </summary>
        public int[] GroupIds => GroupIdsCSV.Split(',').Select(x => Convert.ToInt32(x)).ToArray();
    }
}
