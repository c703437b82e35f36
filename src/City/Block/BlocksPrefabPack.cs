/*
 * Asset holding the block group prefab entries, searched by group id.
 */
using System.Linq;
using UnityEngine;

namespace City.Block
{
    [CreateAssetMenu(fileName = "BlocksPrefabPack", menuName = "Belvevik/City/Block/BlocksPrefabPack")]
    public class BlocksPrefabPack : Core.BaseScriptableObject
    {
        [field: SerializeField] public BlockGroupPrefab[] BlockGroupPrefabs { get; private set; }

        public BlockGroupPrefab GetBlockGroupPrefabByGroupId(int groupId)
        {
            // Returns the first entry in array order whose list contains the id, or null; every
            // entry's CSV is parsed again on each call.
            return BlockGroupPrefabs.FirstOrDefault(x => x.GroupIds.Contains(groupId));
        }
    }
}
