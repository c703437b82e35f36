/*
 * Teleports the player from the map to either a land block or a special place. Selections come in
 * through ILandSelectHandler and ISpecialPlaceSelectHandler calls from child items. The button
 * runs the async teleport and shows a message when nothing is selected.
 */
using Api;
using Cysharp.Threading.Tasks;
using City.Block;
using City.Zone;
using DG.Tweening;
using Ui;
using Ui.PauseMenu;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Belvevik.DTO;

namespace Ui.Map.ListMap
{
    public class TeleportToLand : MonoBehaviour, Ui.LandView.ILandSelectHandler, ISpecialPlaceSelectHandler
    {
        [SerializeField] private Blocks blocks;
        [SerializeField] private MenuPopupManager menuPopupManager;
        [SerializeField] private TeleportManager teleportManager;

        [SerializeField] private Button teleport;
        [SerializeField] private TextMeshProUGUI blockNameShow;

        private BlockDto selectedBlockDto;
        private SpecialPlace selectedSpecialPlace;

        private void Start()
        {
            // UniTask.UnityAction wraps the async method so a button click starts it without
            // awaiting it.
            teleport.onClick.AddListener(UniTask.UnityAction(Teleport));
        }

        public void OnLandSelect(BlockDto blockDto)
        {
            selectedBlockDto = blockDto;
            selectedSpecialPlace = null;
            // The label is optional; without it a land selection is only stored.
            if (blockNameShow != null)
                blockNameShow.text = $"{blockDto.Title} selected";
        }

        public void OnSpecialPlaceSelect(SpecialPlace specialPlace)
        {
            // Unlike OnLandSelect, this keeps the block selection and the label, so the label can
            // still name a land while the special place is the target.
            selectedSpecialPlace = specialPlace;
        }

        /// <summary>
        /// Goes to what was picked last: a land pick clears the special place. The map menu is
        /// toggled shut before the teleport is awaited.
        /// </summary>
        public async UniTaskVoid Teleport()
        {
            if (selectedSpecialPlace != null)
            {
                menuPopupManager.OpenClose(transform, GameMenu.Map);
                await teleportManager.ToSpecialPlace(selectedSpecialPlace);
            }
            else if (selectedBlockDto != null)
            {
                menuPopupManager.OpenClose(transform, GameMenu.Map);
                await teleportManager.ToBlock(selectedBlockDto);
            }
            else
            {
                // This is reached only when nothing has been selected since this component
                // started.
                MessageBox.Instance.Show("You must select a land or place to teleport.");
            }
        }
    }
}
