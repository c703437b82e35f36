/*
 * Holds the static data of every city block, read from a JSON text asset when the asset is
 * enabled, plus the per-user owned and TorneZa block id lists fetched by GetUserData. Scene
 * objects for blocks are reached through the ZoneBlockGenerator that registers itself, so
 * GetBlockDetail works only after that registration.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Api;
using Cysharp.Threading.Tasks;
using Belvevik.DTO;
using UnityEngine;

namespace City.Block
{
    [CreateAssetMenu(fileName = "Blocks", menuName = "Belvevik/City/Block/Blocks")]
    public class Blocks : Core.BaseScriptableObject
    {
        [SerializeField] private GameApi gameApi;
        [SerializeField] private BuilderApi builderApi;
        [SerializeField] private TextAsset blocksJson;
        [field: SerializeField] public List<Sprite> GroupIcons { get; private set; }

        private ZoneBlockGenerator zoneBlockGenerator;

        public List<string> OwnedBlocksId { get; private set; }
        public List<string> TorneZaBlocksId { get; private set; }


        /// <summary>
        /// Follows the order of BlocksDto; owned ids with no entry there are skipped, and an id
        /// listed twice still yields one result.
        /// </summary>
        public List<BlockDto> OwnedBlocksDto => BlocksDto
            .Where(x => OwnedBlocksId.Contains(x.Key))
            .Select(x => x.Value)
            .ToList();

        public Dictionary<string, BlockDto> BlocksDto { get; private set; }

        private void OnEnable()
        {
            // TorneZaBlocksId is not set here and stays null until GetUserData runs, so
            // HasTorneZa throws before then.
            OwnedBlocksId = new List<string>();
            BlocksDto = new Dictionary<string, BlockDto>();
            // Entries are keyed by Title, so two blocks with the same Title make Add throw and
            // OnEnable stops there.
            var blocks = JsonSerializer.Deserialize<List<BlockDto>>(blocksJson.text);
            foreach (var block in blocks)
            {
                BlocksDto.Add(block.Title, block);
            }
        }

        public async UniTask GetUserData()
        {
            // The two requests run one after the other; OwnedBlocksId is replaced before the
            // second request starts.
            var blocksId = await builderApi.GetBlocks();
            OwnedBlocksId = blocksId;

            var blocksWithTorneZaId = await builderApi.GetBlocksWithTorneZa();
            TorneZaBlocksId = blocksWithTorneZaId;
        }

        public BlockDto GetBlockDto(string blockId)
        {
            if (BlocksDto.TryGetValue(blockId, out var blockDto))
            {
                return blockDto;
            }

            return null;
        }

        public BlockDetail GetBlockDetail(string blockId)
        {
            return zoneBlockGenerator.BlocksDetail.FirstOrDefault(x => x.Title == blockId);
        }

        public void SetZoneBlockGenerator(ZoneBlockGenerator zoneBlockGenerator)
        {
            this.zoneBlockGenerator = zoneBlockGenerator;
        }

        public bool HasTorneZa(string blockTitle)
        {
            return TorneZaBlocksId.Contains(blockTitle);
        }

        public Sprite GetGroupIcon(int groupId)
        {
            // Group ids start at 1: group 1 uses GroupIcons[0], and 0 or an id above the list's
            // count throws.
            return GroupIcons[groupId - 1];
        }
    }
}
