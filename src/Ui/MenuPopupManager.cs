/*
 * Shared asset that keeps at most one menu popup open. OpenClose closes the popup when the same
 * menu is asked for again, and otherwise closes the current popup before opening the new one. The
 * disabled flag makes every request do nothing. IsMenuOpened is only stored here: PauseMenu sets
 * it for its own pause popup, separately from the submenu tracked here.
 */
using Ricimi;
using Ui.PauseMenu;
using UnityEngine;

namespace Ui
{
    [CreateAssetMenu(fileName = "MenuPopupManager", menuName = "Ultraverse/Ui/MenuPopupManager")]
    public class MenuPopupManager : ScriptableObject
    {
        [SerializeField] private Popup customAvatarPopup;
        [SerializeField] private Popup landListPrefab;
        [SerializeField] private Popup mapPrefab;
        [SerializeField] private Popup settingsPrefab;
        [SerializeField] private City.Block.Blocks blocks;
        private GameMenu? currentOpenedMenu;
        private Popup currentOpenedPopup;
        private bool disabled;
        public bool Disabled => disabled;

        public bool IsMenuOpened { get; set; }

        public bool IsSubMenuOpened => currentOpenedPopup != null;

        /// <summary>
        /// Cleared on enable and disable so that a stale value from earlier use of the asset cannot
        /// make the first request look like a repeat, which would close instead of open.
        /// </summary>
        private void OnEnable()
        {
            currentOpenedMenu = null;
        }

        private void OnDisable()
        {
            currentOpenedMenu = null;
        }

        public void OpenClose(Transform parent, GameMenu gameMenu)
        {
            if(disabled)
            {
                return;
            }

            if (currentOpenedMenu == gameMenu)
            {
                currentOpenedMenu = null;
                currentOpenedPopup.Close();
                return;
            }

            // Build with no owned land and Settings both return after this step, so those requests
            // leave no popup open.
            if (currentOpenedPopup != null)
            {
                currentOpenedMenu = null;
                currentOpenedPopup.Close();
            }

            switch (gameMenu)
            {
                case GameMenu.Avatar:
                    // Passing false keeps the prefab's local position and scale under the parent
                    // instead of its world placement.
                    currentOpenedPopup = Instantiate(customAvatarPopup, parent, false);
                    break;
                case GameMenu.Build:
                    if(blocks.OwnedBlocksId.Count == 0)
                    {
                        MessageBox.Instance.Show("You don't own any land.", 2);
                        return;
                    }
                    currentOpenedPopup = Instantiate(landListPrefab, parent, false);
                    break;
                case GameMenu.Map:
                    currentOpenedPopup = Instantiate(mapPrefab, parent, false);
                    break;
                case GameMenu.Settings:
                    MessageBox.Instance.Show("coming soon", 2);
                    return;
            }
            currentOpenedMenu = gameMenu;
            currentOpenedPopup.gameObject.SetActive(true);
            currentOpenedPopup.Open();
        }

        public void Enable()
        {
            disabled = false;
        }

        public void Disable()
        {
            disabled = true;
        }
    }
}
