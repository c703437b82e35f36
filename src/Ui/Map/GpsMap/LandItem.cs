/*
 * A map marker for one land block. It is shaded by how many buildings the block has. When its
 * toggle turns on, it sends the block to the nearest ILandSelectHandler up the hierarchy, the same
 * way land list items do.
 */
using Ui.LandView;
using Core;
using DG.Tweening;
using Ui.Chat;
using Ui.PauseMenu;
using City;
using City.Block;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Api;
using Belvevik.DTO;
    using Cysharp.Threading.Tasks;

namespace Ui.Map.GpsMap
{
    [RequireComponent(typeof(Toggle))]
    public class LandItem : MonoBehaviour
    {
        [SerializeField] private Image fill;
        
        public BlockDto BlockDto { get; private set; }
        
        private void Start()
        {
            GetComponent<Toggle>().onValueChanged.AddListener(OnToggleValueChanged);
        }

        public void Fill(BlockDto blockDto, BuildingCountDto buildingCountDto)
        {
            BlockDto = blockDto;
            name = blockDto.Title;
            
            // A missing count is treated as zero, and zero leaves the prefab's own colour
            // untouched.
            int buildingCount = buildingCountDto?.BuildingsCount ?? 0;

            if (buildingCount > 0)
            {
                // Green drops 0.01 per building while red and blue are zero, so 25 buildings give
                // (0, 0.75, 0).
                float value = 1f;
                value -= buildingCount * 0.01f;
                fill.color = new Color(0, value, 0);
            }
        }

        public void SetToggleGroup(ToggleGroup toggleGroup)
        {
            GetComponent<Toggle>().group = toggleGroup;
        }

        private void OnToggleValueChanged(bool value)
        {
            if (value)
            {
                ExecuteEvents.ExecuteHierarchy<Ui.LandView.ILandSelectHandler>(gameObject, null,
                    (x, y) => x.OnLandSelect(BlockDto));
            }
        }
    }
}
