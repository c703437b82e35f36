using System.Threading;
using Cysharp.Threading.Tasks;
using SignalR;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Player
{
    /// <summary>
    /// Reports the local player to the SignalR server. It sends position, avatar yaw and speed
    /// about every 100 ms and sends a jump message on each press.
    /// </summary>
    public class PlayerNetworkSender : MonoBehaviour
    {
        [SerializeField] private PlayerControllerMachine playerControllerMachine;
        [SerializeField] private AvatarEquipment avatarEquipment;
        [SerializeField] private UltraverseSignalRClient belvevikSignalRClient;

        private CancellationTokenSource cancelSending = new CancellationTokenSource();

        private void Start()
        {
            // Forget runs the send loop in the background without awaiting it.
            SendInfoToServer().Forget();
        }

        private void OnJump(InputValue value)
        {
            if (value.isPressed)
            {
                belvevikSignalRClient.Jump();
            }
        }

        private async UniTaskVoid SendInfoToServer()
        {
            // Either application exit or destruction of this component stops the loop. The check
            // runs before each send, so no send happens after a stop has been seen.
            while (!Application.exitCancellationToken.IsCancellationRequested &&
                   !cancelSending.IsCancellationRequested)
            {
                belvevikSignalRClient.Move(transform.position.x, transform.position.y, transform.position.z,
                    avatarEquipment.CurrentAvatar.transform.rotation.eulerAngles.y,
                    playerControllerMachine.IsMoving ? playerControllerMachine.CurrentSpeed : 0);
                
                // Sets the rate at roughly ten updates per second, plus frame timing.
                await UniTask.Delay(100);
            }
        }

        private void OnDestroy()
        {
            cancelSending.Cancel();
        }
    }
}
