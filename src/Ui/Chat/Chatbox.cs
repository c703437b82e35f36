/*
 * Runs the in-game chat panel. A submit key press or focusing the input field enters typing mode,
 * which disables the player controls and the menu popup manager and makes the panel fully opaque;
 * leaving typing mode restores both and dims the panel to half alpha. Messages go out to everyone
 * through the SignalR client. Incoming server notifications are appended to the chat log with
 * time, sender and escaped text. The isTyping flag is shared by the enter and leave paths so
 * neither runs twice in a row.
 */
using Belvevik.DTO;
using Player;
using SignalR;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Ui.Chat
{
    public class Chatbox : MonoBehaviour
    {
        [SerializeField] private UltraverseSignalRClient belvevikSignalRClient;
        [SerializeField] private MenuPopupManager menuPopupManager;
        [SerializeField] private PlayerControllerInputData playerControllerInputData;
        [SerializeField] private InputAction chatSubmitInput;
        [SerializeField] private TextMeshProUGUI chatText;
        [SerializeField] private TMP_InputField chatInputText;
        [SerializeField] private Button sendText;

        private CanvasGroup canvasGroup;
        
        private bool isTyping;

        private void Start()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            
            chatSubmitInput.performed += OnSubmit;
            
            chatInputText.onSelect.AddListener(OnChatInputTextSelect);
            chatInputText.onDeselect.AddListener(OnChatInputTextDeselect);

            // The send button both sends and leaves typing mode, exactly as a second submit press
            // does.
            sendText.onClick.AddListener(() =>
            {
                SendMessage();
                OnTypingEnd();
            });
        }

        private void OnSubmit(InputAction.CallbackContext context)
        {
            // Submit presses are ignored while any menu or submenu is open, so the key never opens
            // chat over a menu.
            if(menuPopupManager.IsSubMenuOpened || menuPopupManager.IsMenuOpened) return;
            
            if (!isTyping)
            {
                OnTyping();
            }
            else
            {
                SendMessage();
                OnTypingEnd();
            }
        }

        private void OnChatInputTextSelect(string text)
        {
            OnTyping();
        }
        
        private void OnChatInputTextDeselect(string text)
        {
            OnTypingEnd();
        }

        private void OnTyping()
        {
            // This guard is needed because both a submit press and the field's select event call
            // this method.
            if (isTyping) return;
            
            isTyping = true;
            chatInputText.ActivateInputField();
            playerControllerInputData.Disable();
            menuPopupManager.Disable();
            if(canvasGroup != null)canvasGroup.alpha = 1;
        }
        
        private void OnTypingEnd()
        {
            if(!isTyping) return;

            // The flag is cleared before the field is deactivated, so any nested call back into
            // this method stops at the guard above.
            isTyping = false;
            
            // This is skipped while the EventSystem is already changing selection, because a
            // nested SetSelectedGameObject call is refused then.
            if(!EventSystem.current.alreadySelecting)EventSystem.current.SetSelectedGameObject(null);
            
            chatInputText.DeactivateInputField(true);
            
            playerControllerInputData.Enable();
            menuPopupManager.Enable();
            if(canvasGroup != null)canvasGroup.alpha = 0.5f;
        }

        private void SendMessage()
        {
            // Whitespace-only input is not sent, but the field is cleared either way, and
            // non-blank text is sent untrimmed.
            if (!string.IsNullOrEmpty(chatInputText.text.Trim()))
            {
                belvevikSignalRClient.SendToAll(chatInputText.text);
            }

            chatInputText.text = "";
        }

        private void ServerNotification(Notification notification)
        {
            if (notification.NotificationType != NotificationTypes.Server)
            {
                return;
            }

            // A newline separates entries except before the first one. The time is shown in local
            // HH:mm, and the sender reads "You" when its id matches this client's connection id.
            // Only the sender name and the text are escaped.
            chatText.text += $"{(chatText.text == "" ? "" : Environment.NewLine)}{notification.Time.LocalDateTime.ToString("HH:mm")}-<color=\"orange\">{(belvevikSignalRClient.ConnectionId == notification.SenderId ? "You" : EscapeRichText(notification.SenderName))} <color=\"white\">: {EscapeRichText(notification.Text)}";
        }

        private static string EscapeRichText(string value)
        {
            // A zero-width space after each '<' stops TextMeshPro from reading user text as a
            // rich-text tag, so "<b>" shows literally instead of bolding.
            return string.IsNullOrEmpty(value) ? value : value.Replace("<", "<\u200B");
        }
        
        /// <summary>
        /// This is paired with OnDisable, so a disabled chatbox neither receives notifications nor
        /// reacts to submit.
        /// </summary>
        private void OnEnable()
        {
            chatSubmitInput.Enable();
            belvevikSignalRClient.OnNotification += ServerNotification;
        }
        
        private void OnDisable()
        {
            chatSubmitInput.Disable();
            belvevikSignalRClient.OnNotification -= ServerNotification;
        }
    }
}
