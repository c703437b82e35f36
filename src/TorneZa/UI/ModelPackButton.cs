/*
 * Button representing a model pack. UpdatePack copies the pack's sprite into every icon image,
 * sets the tooltip to the pack name and replaces the click handler. isSelected changes only
 * through ChangeSelected or SetSelected. The click handler runs the callback first and then shows
 * the selected marker from isSelected, so a callback that toggles selection is reflected at once.
 * HandleSelect separately swaps the active and inactive icons.
 */
using TorneZa.Data;
using Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TorneZa.UI {
    public class ModelPackButton : MonoBehaviour {
        [SerializeField] private Button btn;
        [SerializeField] private Image[] icons;
        [SerializeField] private TextMeshProUGUI tooltipText;
        [SerializeField] private Image activeIcon;
        [SerializeField] private Image selecedIcon;
        [SerializeField] private Image inactiveIcon;
        private bool isSelected;

        void Start() {
            // The selected marker starts hidden whatever isSelected holds.
            selecedIcon.gameObject.SetActive(false);
        }

        public void UpdatePack(TorneZaModelPack pack, System.Action OnClick) {
            SetIcon(pack.PackageIcon);
            SetTooltipText(pack.PackageName);
            UpdateButton(OnClick);
        }

        public void UpdateButton(System.Action OnClick) {
            // Clearing first stops repeated UpdatePack calls from stacking handlers.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() => {
                OnClick?.Invoke();
                selecedIcon.gameObject.SetActive(isSelected);
            });
        }

        void SetIcon(Sprite sprite) {
            icons.Foreach(i => { i.sprite = sprite; });
        }

        void SetTooltipText(string text) {
            tooltipText.text = text;
        }

        public bool ChangeSelected() {
            // Flips and returns the new state without touching any icon.
            isSelected = !isSelected;
            return isSelected;
        }

        public void SetSelected(bool isSelected) {
            this.isSelected = isSelected;
            this.selecedIcon.gameObject.SetActive(isSelected);
        }

        /// <summary>
        /// Hides the marker but leaves isSelected unchanged.
        /// </summary>
        public void HideSelected() {
            this.selecedIcon.gameObject.SetActive(false);
        }

        public void HandleSelect() {
            activeIcon.gameObject.SetActive(isSelected);
            inactiveIcon.gameObject.SetActive(!isSelected);
        }
    }
}
