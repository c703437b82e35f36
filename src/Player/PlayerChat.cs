using Belvevik.DTO;
using SignalR;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace Player
{
    public class PlayerChat : MonoBehaviour
    {
        [SerializeField]
        private UltraverseSignalRClient ultraverseSignalRClient;

        [SerializeField]
        private Dialog dialogs;

        [SerializeField]
        private OnHeadChatbox chatBox;
        [SerializeField]
        private Vector3 offset;
        private Animator playerAnimator;
        private DummyNetworkPlayer dummyNetworkPlayer;

        private void Awake()
        {
            playerAnimator = GetComponentInChildren<Animator>();
            // Whether this lookup finds a component decides which sender the object answers to.
            dummyNetworkPlayer = GetComponent<DummyNetworkPlayer>();
        }
        private void OnEnable()
        {
            ultraverseSignalRClient.OnNotification += Notification;
        }
        private void OnDisable()
        {
            ultraverseSignalRClient.OnNotification -= Notification;
        }
        private void Notification(Notification notification)
        {
            // The two checks exclude each other, so one notification triggers Talk at most once.
            if(dummyNetworkPlayer == null && notification.SenderId == ultraverseSignalRClient.ConnectionId)
            {
                Talk(notification.Text);
            }

            if(dummyNetworkPlayer != null && notification.SenderId == dummyNetworkPlayer.Id)
            {
                Talk(notification.Text);
            }
        }
        /// <summary>
        /// The default trigger is "Talking", and FinishAction is handed on to the chat box.
        /// </summary>
        private void Talk(string Message, string AnimationTrigger = "Talking", System.Action FinishAction = null)
        {
            // A remote player's avatar, with its Animator, arrives after Awake, so it is looked up
            // again until found.
            if (playerAnimator == null)
            {
                playerAnimator = GetComponentInChildren<Animator>();
            }
            playerAnimator?.SetTrigger(AnimationTrigger);
            // Each message creates a new chat box parented to this object, so it follows the
            // character; earlier boxes are not removed here.
            var chatbox = Instantiate(chatBox, transform);
            chatbox.transform.localPosition = offset;
            chatbox.ShowDialog(Message, FinishAction, true);
        }
    }
}
