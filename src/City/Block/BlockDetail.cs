/*
 * Describes one city block in the scene: its GameObject name serves as both Title and BlockId, and
 * that name is the key for its BlockDto in the shared Blocks asset and for the zone derived from
 * it.
 */
using Api;
using Cysharp.Threading.Tasks;
using Belvevik.DTO;
using UnityEngine;
using Utilities = Core.Utilities;

namespace City.Block
{
    public class BlockDetail : MonoBehaviour
    {
        [SerializeField] private City.Block.Blocks blocks;

        public string Title => name;

        [field: SerializeField] public Transform TeleportPosition { get; private set; }

        [field: SerializeField] public BoxCollider BuilderCollider { get; private set; }

        [field: SerializeField] public BoxCollider BuilderColliderRestriction { get; private set; }

        [field: SerializeField] public BoxCollider LoadCollider { get; private set; }

        [field: SerializeField] public Construction.ConstructionViewer ConstructionViewer { get; private set; }
        public string BlockId => name;

        public BlockDto BlockDto => blocks.GetBlockDto(BlockId);

        /// <summary>
        /// Null when the name has no entry in the blocks data; otherwise computed from the block's
        /// group.
        /// </summary>
        public int? ZoneId => BlockDto is { } blockDto ? Utilities.GroupIdToZoneId(blockDto.Group) : null;


        public void ShowConstructionsAndModels()
        {
            ConstructionViewer.Show();
        }

        public void HideConstructionsAndModels()
        {
            ConstructionViewer.Hide();
        }
    }
}
