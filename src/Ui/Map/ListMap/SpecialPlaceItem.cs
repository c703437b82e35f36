/*
 * Shows one special place's name in a list row, keeps the place for the selection event, and puts
 * the row's Toggle in the list's shared group.
 */
using City.Zone;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Ui.Map.ListMap
{
    [RequireComponent(typeof(Toggle))]
    public class SpecialPlaceItem : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI titleLabel;
        public SpecialPlace SpecialPlace { get; private set; }

        public void Fill(SpecialPlace specialPlace)
        {
            SpecialPlace = specialPlace;
            name = specialPlace.Name;
            titleLabel.text = specialPlace.Name;
        }

        public void SetToggleGroup(ToggleGroup toggleGroup)
        {
            GetComponent<Toggle>().group = toggleGroup;
        }
    }
}
