/*
 * Links comma-separated group id lists to the TorneZa block prefab used for those groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TorneZa
{
    [CreateAssetMenu(fileName = "TorneZaBlocks", menuName = "Belvevik/TorneZa/TorneZaBlocks")]
    public class TorneZaBlocks : Core.BaseScriptableObject
    {
        [field: SerializeField] public BuildProBlockGroup[] BuildProBlockGroups { get; private set; }

        public TorneZaBlockDetail GetBlockGroupPrefabByGroupId(int groupId)
        {
            // With no matching group, FirstOrDefault gives a default struct whose Prefab is null,
            // so the method returns null instead of throwing.
            return BuildProBlockGroups.FirstOrDefault(x => x.GroupIds.Contains(groupId)).Prefab;
        }
    }

    [Serializable]
    public struct BuildProBlockGroup
    {
        [field: SerializeField, Multiline(2)] public string GroupIdsCSV { get; private set; }

        [field: SerializeField] public TorneZaBlockDetail Prefab { get; private set; }

        /// <summary>
        /// Parsed lazily on each enumeration, so a non-numeric entry throws only then.
        /// </summary>
        public IEnumerable<int> GroupIds => GroupIdsCSV.Split(',').Select(x => Convert.ToInt32(x));
    }
}
