using Core;
using Belvevik.DTO;
using SignalR;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player {
    public class NetworkPlayerManager : MonoBehaviour {
        [SerializeField]
        private UltraverseSignalRClient ultraverseSignalRClient;
        [SerializeField]
        private DummyNetworkPlayer dummyNetworkPlayerPrefab;

        [SerializeField]
        private bool showMyself;
        private Dictionary<string, DummyNetworkPlayer> dummyNetworkPlayers = new Dictionary<string, DummyNetworkPlayer>();

        private void OnEnable()
        {
            ultraverseSignalRClient.OnWorldUpdate += OnWorldUpdate;
        }
        private void OnDisable()
        {
            ultraverseSignalRClient.OnWorldUpdate -= OnWorldUpdate;
        }
        private void OnWorldUpdate(World world)
        {
            // ToDictionary throws if an update lists the same Id twice.
            var updates = world.PlayersInformation.ToDictionary(x => x.Id, x => x);

            if(!showMyself)
            {
                updates = world.PlayersInformation.Where(x => x.Id != ultraverseSignalRClient.ConnectionId).ToDictionary(x => x.Id, x => x);
            }

            // ToArray takes a snapshot, because RemoveDummyPlayer changes the dictionary during
            // the loop.
            foreach(var oldPlayer in dummyNetworkPlayers.Values.ToArray())
            {
                if(!updates.ContainsKey(oldPlayer.Id))
                {
                    RemoveDummyPlayer(oldPlayer);
                }
            }

            foreach(var update in updates.Values)
            {
                if(!dummyNetworkPlayers.ContainsKey(update.Id))
                {
                    CreateDummyPlayer(update);
                }
            }
        }

        /// <summary>
        /// Returns the avatar load from Initialize; OnWorldUpdate discards it, so loading continues
        /// in the background.
        /// </summary>
        private Cysharp.Threading.Tasks.UniTaskVoid CreateDummyPlayer(PlayerInformation playerInformation)
        {
            DummyNetworkPlayer dummyNetworkPlayer = Instantiate(dummyNetworkPlayerPrefab, transform);
            dummyNetworkPlayer.name = "NetworkPlayer-" + playerInformation.Id;
            dummyNetworkPlayer.Id = playerInformation.Id;
            dummyNetworkPlayer.transform.position = playerInformation.Position.ToUnityVector3();

            dummyNetworkPlayers.Add(playerInformation.Id, dummyNetworkPlayer);

            return dummyNetworkPlayer.GetComponent<NetworkPlayerAvatarEquipment>().Initialize(playerInformation);
        }

        private void RemoveDummyPlayer(DummyNetworkPlayer dummyNetworkPlayer)
        {
            dummyNetworkPlayers.Remove(dummyNetworkPlayer.Id);
            Destroy(dummyNetworkPlayer.gameObject);
        }
    }
}
