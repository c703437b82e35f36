/*
 * Builds the scrollable land list for one zone. On a zone selection, the old rows are destroyed,
 * then a row is made for each special place in that zone, then one for each block whose group maps
 * to it. Land rows are kept in LandItems so the search field can show or hide them. Special place
 * rows are not kept, so the search never hides them. All rows share one toggle group, so at most
 * one row is on at a time.
 */
using System.Collections.Generic;
using System.Linq;
using City.Block;
using City.Zone;
using Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ui.Map.ListMap
{
    public class LandGenerator : MonoBehaviour, IZoneSelectHandler
    {
        [SerializeField] private Blocks blocks;
        [SerializeField] private City.Construction.Constructions constructions;
        [SerializeField] private Api.GameApi gameApi;
        [SerializeField] private Transform contentParent;
        [SerializeField] private SpecialPlacePack specialPlacePack;
        [SerializeField] private LandItem landItemPrefab;
        [SerializeField] private SpecialPlaceItem specialPlaceItemPrefab;
        [SerializeField] private ToggleGroup landToggleGroup;
        [SerializeField] private TMP_InputField searchInput;
        public List<LandItem> LandItems { get; private set; } = new List<LandItem>();
        private int selectedZone;


        private void Start()
        {
            searchInput.onValueChanged.AddListener(SearchTextChanged);
        }

        public void OnZoneSelect(int zoneId)
        {
            // The field is emptied because new rows are never run through the filter, and old
            // search text would not match the list shown.
            searchInput.text = "";
            selectedZone = zoneId;
            LandItems.Clear();
            // Destroy takes effect at the end of the frame, so removing children inside this loop
            // does not disturb the iteration.
            foreach (Transform child in contentParent)
            {
                Destroy(child.gameObject);
            }

            // Instantiate appends each row as the last child, so special places end up above the
            // land rows.
            foreach (var specialPlace in specialPlacePack.SpecialPlaces.Where(x => x.ZoneDetail.Id == zoneId))
            {
                AddSpecialPlaceItem(specialPlace);
            }
            foreach (var block in blocks.BlocksDto.Values.Where(x => x.Group.GroupIdToZoneId() == selectedZone))
            {
                AddLandItem(block);
            }
        }

        public void AddLandItem(Belvevik.DTO.BlockDto blockDto)
        {
            var landItem = Instantiate(landItemPrefab, contentParent);
            // FirstOrDefault yields null for a block with no building count, and Fill treats that
            // as zero.
            landItem.Fill(blockDto, constructions.BuildingsCount.FirstOrDefault(x => x.BlockId == blockDto.Id));
            landItem.SetToggleGroup(landToggleGroup);
            LandItems.Add(landItem);
        }

        public void AddSpecialPlaceItem(SpecialPlace specialPlace)
        {
            var specialPlaceItem = Instantiate(specialPlaceItemPrefab, contentParent);
            specialPlaceItem.Fill(specialPlace);
            specialPlaceItem.SetToggleGroup(landToggleGroup);
        }

        private void SearchTextChanged(string newText)
        {
            // Matching ignores case and surrounding spaces. A row stays visible if the text occurs
            // in its title or in its "Zone N" label, so typing "zone 3" keeps every row of zone 3,
            // and also those of zone 30.
            newText = newText.ToLower().Trim();
            foreach (var land in LandItems)
            {
                if (land.BlockDto.Title.ToLower().Contains(newText) || $"Zone {land.BlockDto.Group.GroupIdToZoneId()}".ToLower().Contains(newText))
                {
                    land.gameObject.SetActive(true);
                }
                else
                {
                    land.gameObject.SetActive(false);
                }
                if (string.IsNullOrEmpty(newText))
                {
                    land.gameObject.SetActive(true);
                }
            }
        }
    }
}
