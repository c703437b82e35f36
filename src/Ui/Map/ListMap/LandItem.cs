/*
 * Fills one land row from a block record and its optional building count, and puts the row's
 * Toggle in the list's shared group. The row keeps the block so the search filter and the
 * selection event can read it later.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Belvevik.DTO;
using UnityEngine.EventSystems;
using City.Block;
using Core;
using Random = UnityEngine.Random;

namespace Ui.Map.ListMap
{
    [RequireComponent(typeof(Toggle))]
    public class LandItem : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI blockLabel;
        [SerializeField] private TextMeshProUGUI zoneLabel;
        [SerializeField] private TextMeshProUGUI nftAddressLabel;
        [SerializeField] private Image fillIcon;
        [SerializeField] private TextMeshProUGUI fillPercentLabel;
        public BlockDto BlockDto { get; private set; }

        public void Fill(BlockDto blockDto, Belvevik.DTO.BuildingCountDto buildingCountDto)
        {
            BlockDto = blockDto;
            // The GameObject is renamed to the block title as well, so rows can be told apart in
            // the hierarchy.
            name = blockDto.Title;
            blockLabel.text = blockDto.Title;
            zoneLabel.text = string.Format("Zone {0}", blockDto.Group.GroupIdToZoneId());
            nftAddressLabel.text = blockDto.Address;

            // The building count is read against a maximum of 100 and clamped. For example, 37
            // gives 0.37 and "37 %", 150 gives 1 and "100 %", and a missing count gives 0 and "0
            // %".
            var fillPercent = Mathf.Clamp((buildingCountDto?.BuildingsCount ?? 0) / 100.0f, 0.0f, 1.0f);
            fillIcon.fillAmount = fillPercent;
            fillPercentLabel.text = string.Format("{0} %", Mathf.Round(fillPercent * 100.0f));
        }

        public void SetToggleGroup(ToggleGroup toggleGroup)
        {
            GetComponent<Toggle>().group = toggleGroup;
        }
    }
}
