/*
 * Registers itself on the Blocks asset in Awake, so Blocks.GetBlockDetail can search the block
 * details listed here.
 */
using UnityEngine;

namespace City.Block
{
    public class ZoneBlockGenerator : MonoBehaviour
    {
        [SerializeField] private BlockDetail[] blocksDetail;
        [SerializeField] private Blocks blocks;
        [SerializeField] private BlocksPrefabPack blocksPrefabPack;

        public BlockDetail[] BlocksDetail => blocksDetail;

        private void Awake()
        {
            blocks.SetZoneBlockGenerator(this);
        }
    }
}
