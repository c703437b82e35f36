/*
 * Keeps a per-zone cache of constructions fetched from the game API, plus a list of building
 * counts per block. SyncData replaces a zone's list with a fresh fetch and drops constructions
 * that have no buildings. It then starts a count refresh without waiting for it and raises
 * OnSceneDataSynced with the zone id. SyncBlockData patches a single block inside a zone that
 * SyncData has already filled. GetConstructionDto reads from the cache without calling the API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Api;
using Build;
using Cysharp.Threading.Tasks;
using Main;
using Belvevik.DTO;
using UnityEngine;
using RTG;

namespace City.Construction
{
    [CreateAssetMenu(fileName = "Constructions", menuName = "Ultraverse/City/Construction/Constructions")]
    public class Constructions : Core.BaseScriptableObject
    {
        [SerializeField] private BuildSettings buildSettings;
        [SerializeField] private GameApi gameApi;
        [SerializeField] private GameSceneManager gameSceneManager;
        /// <summary>
        /// Keyed by zone id; after SyncData each list holds only constructions with at least one
        /// building.
        /// </summary>
        public Dictionary<int, List<ConstructionDto>> ConstructionsDto { get; private set; } = new Dictionary<int, List<ConstructionDto>>();
        public List<BuildingCountDto> BuildingsCount { get; private set; } = new List<BuildingCountDto>();
        public event Action<int> OnSceneDataSynced;
        private void OnEnable()
        {
            // OnEnable runs when the asset loads, so the cache starts empty each time instead of
            // keeping lists from an earlier load.
            ConstructionsDto = new Dictionary<int, List<ConstructionDto>>();
        }

        public async UniTask SyncData(int zoneId)
        {
            if (ConstructionsDto.ContainsKey(zoneId))
            {
                // The old list is emptied in place, so any code still holding a reference to it
                // sees it empty before the new list replaces it.
                ConstructionsDto[zoneId]?.Clear();
            }
            // A failed request gives no constructions, as a null answer for one block removes it.
            var constructionsDto = await gameApi.GetConstructions(zoneId) ?? new List<ConstructionDto>();
            // This is not awaited, so BuildingsCount is replaced whenever the count request
            // finishes, which can be after OnSceneDataSynced has fired.
            gameApi.GetBuildingsCount().ContinueWith(buildingsCount => BuildingsCount = buildingsCount).Forget();
            constructionsDto.RemoveAll(x => x.Buildings == null || x.Buildings.Count == 0);
            ConstructionsDto[zoneId] = constructionsDto;
            OnSceneDataSynced?.Invoke(zoneId);
        }

        /// <summary>
        /// Requires SyncData to have run for zoneId, otherwise the indexer throws; a null answer,
        /// or one without a building list, just removes the block.
        /// </summary>
        public async UniTask SyncBlockData(int zoneId, string blockId)
        {
            var constructionDto = await gameApi.GetConstruction(blockId);
            // Old entries for the block are removed before the new one is added, so each block has
            // at most one construction and one count entry.
            ConstructionsDto[zoneId].RemoveAll(x => x.BlockId == blockId);
            BuildingsCount.RemoveAll(x => x.BlockId == blockId);
            if (constructionDto?.Buildings == null) return;
            ConstructionsDto[zoneId].Add(constructionDto);
            BuildingsCount.Add(new BuildingCountDto { BlockId = blockId, BuildingsCount = constructionDto.Buildings.Count });
        }

        public ConstructionDto GetConstructionDto(int? zoneId, string blockId)
        {
            // Returns null for a missing zone id or a zone that was never synced; otherwise it
            // returns the first construction with that BlockId, or null.
            if (!zoneId.HasValue || ConstructionsDto == null || !ConstructionsDto.ContainsKey(zoneId.Value)) return null;
            return ConstructionsDto[zoneId.Value].FirstOrDefault(x => x.BlockId == blockId);
        }
    }
}
