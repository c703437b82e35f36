/*
 * Runs the upload button, which toggles a panel of extra buttons that starts hidden at scale zero.
 * A click flips the button's selection, scales the holder open or shut over 0.25 s, and tells
 * UIManager to clear pack selection. Hide, called when a pack button is clicked, forces the panel
 * closed and the button unselected.
 */
using DG.Tweening;

using UnityEngine;

namespace TorneZa.UI
{
    public class UploadModelController : MonoBehaviour
    {
        [SerializeField] private Transform buttonHolder;
        [SerializeField] private ModelPackButton packBtn;

        private UIManager manager;

        /// <summary>
        /// Must run before any click, because the click handler uses manager.
        /// </summary>
        public void Init(UIManager uIManager)
        {
            manager = uIManager;
            buttonHolder.transform.localScale = Vector3.zero;
            packBtn.UpdateButton(() =>
            {
                var isSelected = packBtn.ChangeSelected();
                ShowAnimation(isSelected);
                manager.ClickOnUploadModel();
            });
        }

        private void ShowAnimation(bool show)
        {
            Vector3 value = show ? Vector3.one : Vector3.zero;
            buttonHolder.DOScale(value, 0.25f);
            packBtn.HandleSelect();
        }

        public void Hide()
        {
            packBtn.HideSelected();
            ShowAnimation(false);
            packBtn.SetSelected(false);
            packBtn.HandleSelect();
        }
    }
}
