/*
 * Multiplayer SignalR client kept as an asset. After each connection it registers handlers for the
 * "GameUpdate" and "Notification" hub messages and re-raises them as OnWorldUpdate and
 * OnNotification, which the player components subscribe to. Each outgoing method invokes the hub
 * method of the same name with its arguments. Zone changes from the scene manager call JoinZone,
 * and Stop removes that subscription before disconnecting.
 */
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Build;
using Api;
using Belvevik.DTO;
using Main;

namespace SignalR
{
    [CreateAssetMenu(fileName = "UltraverseSignalRClient", menuName = "Ultraverse/Multiplayer/UltraverseSignalRClient")]
    public class UltraverseSignalRClient : SignalRClient
    {
        [SerializeField]
        private BuildSettings buildSettings;
        [SerializeField]
        private BelvevikToken ultraverseToken;
        [SerializeField]
        private GameSceneManager gameSceneManager;

        public event Action<World> OnWorldUpdate;
        public event Action<Notification> OnNotification;

        /// <summary>
        /// Connects with the build's multiplayer URL and the bearer-prefixed token from the token
        /// asset; the zone-change subscription that Stop removed is made again, once.
        /// </summary>
        public async UniTask Start()
        {
            // OnEnable has already subscribed, so removing first keeps a single registration when
            // Start follows it.
            gameSceneManager.ZoneChanged -= ZoneChanged;
            gameSceneManager.ZoneChanged += ZoneChanged;
            await Connect(buildSettings.MultiplayerUrl, ultraverseToken.TokenWithBearer);
        }
        public async UniTask Stop()
        {
            gameSceneManager.ZoneChanged -= ZoneChanged;
            await Disconnect();
        }
        private void OnEnable()
        {
            gameSceneManager.ZoneChanged += ZoneChanged;
            // Hub handlers are registered from Connected, so they are set up again after every
            // connection.
            Connected += SocketConnected;
        }

        private void SocketConnected(SignalRClient signalRClient, string connectionId)
        {
            // These strings must match the message names the server sends.
            On<World>("GameUpdate", GameUpdate);
            On<Notification>("Notification", Notification);
        }

        private void ZoneChanged(int zoneId, string zoneName)
        {
            // Only the zone name is sent; the id is not used.
            JoinZone(zoneName);
        }

        public void JoinZone(string zoneName)
        {
            Invoke("JoinZone", zoneName);
        }
        public void ChooseAvatar(int avatarId)
        {
            Invoke("ChooseAvatar", avatarId);
        }
        public void SendToUser(string receiverId, string message)
        {
            Invoke("SendToUser", receiverId, message);
        }
        public void SendToZone(string message)
        {
            Invoke("SendToZone", message);
        }
        public void SendToAll(string message)
        {
            Invoke("SendToAll", message);
        }
        /// <summary>
        /// The arguments go in the order x, y, z, lookY, speed, which must match the hub method's
        /// parameters.
        /// </summary>
        public void Move(float x, float y, float z, float lookY, float speed)
        {
            Invoke("Move", x, y, z, lookY, speed);
        }
        public void Jump()
        {
            Invoke("Jump");
        }

        private void GameUpdate(World world)
        {
            // NetworkPlayerManager and every DummyNetworkPlayer receive each world through this
            // event.
            OnWorldUpdate?.Invoke(world);
        }
        private void Notification(Notification notification)
        {
            OnNotification?.Invoke(notification);
        }
    }
}
