/*
 * Stops the SignalR client when the application quits. The method is async void, so the engine
 * does not wait for the stop to complete.
 */
using SignalR;
using UnityEngine;

namespace Main
{
    public class ProcessKiller : MonoBehaviour
    {
        [SerializeField] private UltraverseSignalRClient belvevikSignalRClient;

        private async void OnApplicationQuit()
        {
            await belvevikSignalRClient.Stop();
        }
    }
}
