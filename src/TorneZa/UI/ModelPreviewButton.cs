/*
 * Preview button that exposes its click event and icon sprite, and shows every object in
 * activateOnHover while the pointer is over it and hides them when the pointer leaves.
 */
using Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TorneZa.UI {
    public class ModelPreviewButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
        /// <summary>
        /// Callers add listeners directly to the underlying button's onClick.
        /// </summary>
        public Button.ButtonClickedEvent OnClick => button.onClick;
        public Sprite Icon => icon.sprite;
        [SerializeField] private Button button;
        [SerializeField] private Image icon;
        [SerializeField] private GameObject[] activateOnHover;

        public void SetIcon(Sprite sprite) {
            icon.sprite = sprite;
        }

        public void OnPointerEnter(PointerEventData eventData) {
            activateOnHover.Foreach(go => go.SetActive(true));
        }

        public void OnPointerExit(PointerEventData eventData) {
            activateOnHover.Foreach(go => go.SetActive(false));
        }
    }
}
