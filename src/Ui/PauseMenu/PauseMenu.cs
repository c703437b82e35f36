/*
 * Connects the pause menu's keys and buttons to the game menus. The open key toggles a pause popup
 * created under this object. The avatar, build and map keys, and buttons through PauseMenuEvent,
 * close that popup and ask MenuPopupManager to toggle the chosen submenu. Exit quits the
 * application instead of opening a menu. Nothing opens while the scene is in build mode.
 */
using Ricimi;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace Ui.PauseMenu
{
    /// <summary>
    /// These values are passed to MenuPopupManager.OpenClose, but Exit is handled only in
    /// PauseMenu. Strings given to PauseMenuEvent.RaiseEvent must match these names exactly.
    /// </summary>
    public enum GameMenu
    {
        Avatar,
        Build,
        Map,
        Settings,
        Exit
    }

    public class PauseMenu :MonoBehaviour, IPauseMenuHandler, IPauseMenuCloseHandler
    {
        [SerializeField] private InputAction openKey;
        [SerializeField] private InputAction avatarKey;
        [SerializeField] private InputAction buildKey;
        [SerializeField] private InputAction mapKey;
        [SerializeField] private MenuPopupManager menuPopupManager;
        [SerializeField] private Popup popupPrefab;
        private Popup currentPopup;

        void Start()
        {
            openKey.performed += OpenClose;
            avatarKey.performed += AvatarOpenClose;
            buildKey.performed += BuildOpenClose;
            mapKey.performed += MapOpenClose;
        }

        private void OpenClose(InputAction.CallbackContext context)
        {
            OpenClose();
        }

        private void AvatarOpenClose(InputAction.CallbackContext context)
        {
            OnMenuSelected(GameMenu.Avatar);
        }
        private void BuildOpenClose(InputAction.CallbackContext context)
        {
            OnMenuSelected(GameMenu.Build);
        }
        private void MapOpenClose(InputAction.CallbackContext context)
        {
            OnMenuSelected(GameMenu.Map);
        }

        private void OpenClose()
        {
            // The manager's Disabled flag is checked here for the pause popup. The hotkeys reach
            // the same flag inside MenuPopupManager.OpenClose.
            if (City.SceneManagement.Instance.IsInBuildMode || menuPopupManager.Disabled)
            {
                return;
            }

            if (menuPopupManager.IsMenuOpened)
            {
                Close();
                return;
            }            

            Open();
        }

        /// <summary>
        /// Open and Close both check IsMenuOpened, so a repeated call does nothing. Each open
        /// instantiates a new popup.
        /// </summary>
        private void Close()
        {
            if (!menuPopupManager.IsMenuOpened)
            {
                return;
            }
            menuPopupManager.IsMenuOpened = false;
            currentPopup.Close();
        }

        private void Open()
        {
            if (menuPopupManager.IsMenuOpened)
            {
                return;
            }
            menuPopupManager.IsMenuOpened = true;
            currentPopup = Instantiate(popupPrefab, transform, false);
            currentPopup.gameObject.SetActive(true);
            currentPopup.Open();
            
        }

        private void OnEnable()
        {
            openKey.Enable();
            avatarKey.Enable();
            buildKey.Enable();
            mapKey.Enable();
        }

        private void OnDisable()
        {
            openKey.Disable();
            avatarKey.Disable();
            buildKey.Disable();
            mapKey.Disable();
        }
        public void OnMenuSelected(GameMenu gameMenu)
        {
            if (City.SceneManagement.Instance.IsInBuildMode)
            {
                return;
            }

            // The pause popup is closed first so that it and a submenu never show together. Asking
            // for a submenu that is already open closes it, because the manager toggles.
            Close();
            if(gameMenu == GameMenu.Exit)
            {
                // Application.Quit has no effect in the editor.
                Application.Quit();
                return;


            }
            menuPopupManager.OpenClose(transform, gameMenu);
        }

        public void OnClose()
        {
            Close ();
        }
    }

    public class PauseMenuEvent : MonoBehaviour
    {
        public void RaiseEvent(string gameMenuString)
        {
            // Enum.Parse is case-sensitive and throws for unknown names. For example, "Map" gives
            // GameMenu.Map, but "map" throws.
            var gameMenu = Enum.Parse<GameMenu>(gameMenuString);
            ExecuteEvents.ExecuteHierarchy<IPauseMenuHandler>(gameObject, null, (x, y) => x.OnMenuSelected(gameMenu));
        }

        public void Close()
        {
            ExecuteEvents.ExecuteHierarchy<IPauseMenuCloseHandler>(gameObject, null, (x, y) => x.OnClose());
        }
    }
}
