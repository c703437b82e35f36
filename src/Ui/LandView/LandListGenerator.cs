/*
 * Builds the land list from the owned blocks at start: one toggle item per block, all in one
 * toggle group so at most one is on, plus a label with the owned count. A search field then shows
 * or hides the generated items by matching the query against each block's title and its "Zone N"
 * label.
 */
using City.Block;
using Core;
using Ui;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Belvevik.DTO;

namespace Ui.LandView
{
    public class LandListGenerator : MonoBehaviour
    {
        [SerializeField] private Blocks blocks;
        
        [SerializeField] private Transform contentParent;
        [SerializeField] private LandListItem landListItemPrefab;
        [SerializeField] private ToggleGroup landToggleGroup;
        [SerializeField] private TextMeshProUGUI blockCountLabel;

        [SerializeField] private TMP_InputField searchInput;
        
        public List<LandListItem> LandItems { get; private set; } = new List<LandListItem>();
        
        private void Start()
        {
            // The count is set only here, so items added later through AddItem do not change it.
            blockCountLabel.text = blocks.OwnedBlocksDto.Count.ToString();
            
            foreach (var block in blocks.OwnedBlocksDto)
            {
                AddItem(block);
            }
            
            searchInput.onValueChanged.AddListener(SearchTextChanged);
        }
        
        public void AddItem(BlockDto blockDto)
        {
            var item = Instantiate(landListItemPrefab, contentParent);
            item.Fill(blockDto, blocks);
            item.SetToggleGroup(landToggleGroup);
            // Search walks only LandItems, so an item must be added through this method to be
            // filterable.
            LandItems.Add(item);
        }
        
        private void SearchTextChanged(string newText)
        {
            // Matching is case-insensitive and by substring, so "zone 3" matches both "Zone 3" and
            // "Zone 31".
            newText = newText.ToLower().Trim();
            
            foreach (var landListItem in LandItems)
            {
                if (landListItem.BlockDto.Title.ToLower().Contains(newText) || $"Zone {Utilities.GroupIdToZoneId(landListItem.BlockDto.Group)}".ToLower().Contains(newText))
                {
                    landListItem.gameObject.SetActive(true);
                }
                else
                {
                    landListItem.gameObject.SetActive(false);
                }
                
                // An empty or blank query shows every item.
                if (string.IsNullOrEmpty(newText))
                {
                    landListItem.gameObject.SetActive(true);
                }
            }
        }
    }
}
