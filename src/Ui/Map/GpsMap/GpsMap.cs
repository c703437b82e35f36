/*
 * Draws the blocks of one chosen zone on a 2D map. Picking a zone hides the zone view and shows
 * the block view and action buttons. It then creates one map prefab per block in that zone, placed
 * relative to the zone's average position, turned to the block's yaw and tinted by its building
 * count. A zoom input toggles the block layer between full and half scale, and it is enabled only
 * while this component is.
 */
using City;
using City.Block;
using City.Construction;
using Core;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Belvevik.DTO;
    using Cysharp.Threading.Tasks;
    using Api;

namespace Ui.Map.GpsMap
{
    public class GpsMap : MonoBehaviour, ListMap.IZoneSelectHandler
    {
        [SerializeField] private Blocks blocks;
        [SerializeField] private Constructions constructions;
        [SerializeField] private GameApi gameApi;

        [SerializeField] private BlocksPrefabPack blocksPrefabPack;
        
        [SerializeField] private GameObject zoneContainer;
        [SerializeField] private GameObject blockContainer;
        [SerializeField] private GameObject actionButtonsContainer;
        
        [SerializeField] private Transform blockParent;
        
        [SerializeField] private ScrollRect scrollRect;
        
        [SerializeField] private InputAction zoom;

        private void OnEnable()
        {
            zoom.Enable();
            zoom.performed += OnZoom;
        }
        
        public void OnZoneSelect(int zoneId)
        {
            zoneContainer.SetActive(false);
            blockContainer.SetActive(true);
            actionButtonsContainer.SetActive(true);

            GenerateBlocks(zoneId);
            // GenerateBlocks also centres the view, but it returns early for an empty zone, so
            // this line covers that case too.
            scrollRect.normalizedPosition = new Vector2(0.5f, 0.5f);
        }

        private void GenerateBlocks(int zoneId)
        {
            // This is a deferred query, so each Average call and the loop below each re-run the
            // filter. A zone with no blocks draws nothing, as Average would throw.
            IEnumerable<BlockDto> filteredBlocks = blocks.BlocksDto.Values.Where(x => Utilities.GroupIdToZoneId(x.Group) == zoneId);
            if (!filteredBlocks.Any())
            {
                return;
            }

            Vector3 averagePosition = new Vector3(filteredBlocks.Average(x => x.Position.X), filteredBlocks.Average(x => x.Position.Y), filteredBlocks.Average(x => x.Position.Z));

            foreach (BlockDto block in filteredBlocks)
            {
                // The prefab is picked per block group, so one zone can mix item types.
                LandItem landItem = Instantiate(blocksPrefabPack.GetBlockGroupPrefabByGroupId(block.Group).MapPrefab, blockParent);
                // Building counts are matched by block id; no match gives null, which LandItem
                // treats as zero.
                landItem.Fill(block, constructions.BuildingsCount.FirstOrDefault(x => x.BlockId == block.Id));
                // The toggle group is taken from blockParent's parent, so all generated items
                // share one selection.
                landItem.SetToggleGroup(blockParent.parent.GetComponent<ToggleGroup>());
                
                Vector3 pos = block.Position.ToUnityVector3() - averagePosition;
                   
                Quaternion rotation = Utilities.RightHandToLeftHand(Mathf.Rad2Deg * block.Rotation.ToUnityVector3());
                    
                // World Z becomes map Y with its sign flipped, and X is kept. For example, block
                // (110,0,50) with average (100,0,20) gives offset (10,0,30), then (10,-30,0), and
                // after adding (640,360) it sits at (650,330,0).
                pos.y = -pos.z;
                pos.z = 0;
                pos += new Vector3(640, 360);

                landItem.transform.position = pos;
                    
                // The block's yaw becomes the item's z-rotation as 180 minus yaw, so yaw 90 gives
                // 90 and yaw 0 gives 180.
                landItem.transform.rotation = Quaternion.Euler(0, 0, 180 - rotation.eulerAngles.y);
            }

            scrollRect.normalizedPosition = new Vector2(0.5f, 0.5f);
        }

        private void OnZoom(InputAction.CallbackContext context)
        {
            // Any scale other than one resets to one, so successive presses alternate between 1
            // and 0.5.
            if (blockParent.localScale == Vector3.one)
            {
                blockParent.localScale = Vector3.one / 2;
                return;
            }
            
            blockParent.localScale = Vector3.one;
        }
        
        private void OnDisable()
        {
            zoom.performed -= OnZoom;
            zoom.Disable();
        }
    }
}
