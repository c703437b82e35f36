/*
 * Shows one owned land block in the land list (its title, zone label, address and group icon) and
 * keeps the block so selection and search code can read it back.
 */
using City.Block;
using Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Belvevik.DTO;

namespace Ui.LandView
{
    [RequireComponent(typeof(Toggle))]
    public class LandListItem : MonoBehaviour
    {    
        [SerializeField] private TextMeshProUGUI blockLabel;
        [SerializeField] private TextMeshProUGUI zoneLabel;
        [SerializeField] private TextMeshProUGUI nftAddressLabel;
        [SerializeField] private Image icon;

        public BlockDto BlockDto { get; private set; }
        
        public void Fill(BlockDto blockDto, Blocks blocks)
        {
            BlockDto = blockDto;
            // The GameObject is renamed to the block title, which makes each item identifiable in
            // the hierarchy.
            name = blockDto.Title;
            blockLabel.text = blockDto.Title;
            zoneLabel.text = $"Zone {Utilities.GroupIdToZoneId(blockDto.Group)}";
            nftAddressLabel.text = blockDto.Address;
            icon.sprite = blocks.GetGroupIcon(blockDto.Group);
        }

        public void SetToggleGroup(ToggleGroup toggleGroup)
        {
            // RequireComponent guarantees the Toggle, so the null-forgiving operator only silences
            // a nullability warning.
            GetComponent<Toggle>()!.group = toggleGroup;
        }
    }
}
