/*
 * Shows a "Cannot save" warning by creating a copy of the serialized notification prefab under the
 * first Canvas found, and can close the popup it tracks.
 */
using Core;
using UnityEngine;

namespace Main
{
    [CreateAssetMenu(fileName = "NotificationService", menuName = "Belvevik/Ui/NotificationService")]
    public class NotificationService : BaseScriptableObject
    {
        [SerializeField]
        private Michsky.MUIP.NotificationManager warningNotificationManager;

        private Ricimi.Popup currentPopup;

        /// <summary>
        /// Shows the save warning; the currentPopup guard only blocks while a popup is tracked.
        /// </summary>
        public void Open()
        {
            if (currentPopup != null)
            {
                return;
            }

            var canvas = FindAnyObjectByType<Canvas>();

            var warningManager = Instantiate(warningNotificationManager, canvas.transform);
            // The prefab copy is opened first. Its title and description are assigned afterwards,
            // then UpdateUI is called.
            warningManager.Open();
            warningManager.title = "Cannot save";
            warningManager.description = "There is one or more object which is out of block bounds.";
            warningManager.UpdateUI();
        }

        public void Close()
        {
            if (currentPopup != null)
            {
                currentPopup.Close();
            }

            // Cleared even when nothing was open, so the guard in Open no longer blocks.
            currentPopup = null;
        }
    }
}
