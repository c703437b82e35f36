/*
 * Shows a UI object while a collider is inside this trigger, and hides it on exit. Url opens
 * through the UrlOpener when Enter or numpad Enter is pressed, or when OpenUrl is called. Both
 * ways open the Url only while that UI is active in the hierarchy.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace City
{
    [RequireComponent(typeof(BoxCollider))]
    public class PopupUrlTrigger : MonoBehaviour
    {
        [SerializeField] private Core.UrlOpener urlOpener;
        public string Url;
        public GameObject Ui;

        private void Start()
        {
            // Hidden at start, so the UI first appears on a trigger entry.
            Ui.SetActive(false);
        }

        private void Update()
        {
            if (!Ui.activeInHierarchy) return;
            // Keyboard.current is null when no keyboard device exists, so the null check guards
            // the key reads.
            if (Keyboard.current != null && (Keyboard.current.enterKey.wasPressedThisFrame || Keyboard.current.numpadEnterKey.wasPressedThisFrame))
            {
                urlOpener.OpenUrrl(Url);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            Ui.SetActive(true);
        }

        private void OnTriggerExit(Collider other)
        {
            Ui.SetActive(false);
        }

        public void OpenUrl()
        {
            if (!Ui.activeInHierarchy) return;
            urlOpener.OpenUrrl(Url);
        }
    }
}
