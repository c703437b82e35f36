/*
 * Adds the networked parts of the city around the player that BuildPlayer set up. BuildMultiplayer
 * creates the main camera and the event system. It gives the player an avatar equipment on its
 * Body, a network sender and chat bubbles, starts the process killer and the remote player
 * manager, and builds the chat canvas. BuildNetworkPlayers builds the remote player prefab from
 * the same kinds of pieces, and AddPlayerChat gives a player its own bubble prefab. Every
 * networked part is given the same SignalRClient.
 */
using Main;
using Player;
using StandIn;
using TMPro;
using Ui;
using Ui.Chat;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The multiplayer part of GangnamCity: the player's walking, avatar, position sender and chat
    /// bubbles, the remote players, the chat box and the process killer.
    /// </summary>
    public sealed partial class CityWorld
    {
        public NetworkPlayerManager NetworkPlayers;
        public Chatbox Chatbox;

        private void BuildMultiplayer(GameObject player)
        {
            // The camera is tagged MainCamera so that Camera.main finds it.
            new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            new GameObject("EventSystem", typeof(EventSystem));
            // Body, the input data and the machine come from BuildPlayer, so BuildPlayer must run
            // before this method.
            Transform body = player.transform.Find("Body");
            var input = player.GetComponent<PlayerControllerInputData>();
            var machine = player.GetComponent<PlayerControllerMachine>();
            // Added without a check; if BuildMenus runs after this, it finds and reuses this
            // equipment.
            var equipment = player.AddComponent<AvatarEquipment>();
            Host.Set(equipment, "playerAvatar", PlayerAvatar);
            Host.Set(equipment, "avatarParent", body);
            var sender = player.AddComponent<PlayerNetworkSender>();
            Host.Set(sender, "playerControllerMachine", machine);
            Host.Set(sender, "avatarEquipment", equipment);
            Host.Set(sender, "belvevikSignalRClient", SignalRClient);
            AddPlayerChat(player);
            Host.Set(new GameObject("ProcessKiller").AddComponent<ProcessKiller>(), "belvevikSignalRClient", SignalRClient);
            BuildNetworkPlayers();

            // The chat canvas holds its text, input field and send button as direct children, and
            // the chat box also gets the player's input data.
            var canvas = new GameObject("ChatCanvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasGroup));
            Chatbox = canvas.AddComponent<Chatbox>();
            Host.Set(Chatbox, "belvevikSignalRClient", SignalRClient);
            Host.Set(Chatbox, "menuPopupManager", MenuPopupManager);
            Host.Set(Chatbox, "playerControllerInputData", input);
            Host.Set(Chatbox, "chatSubmitInput", new InputAction("Chat"));
            Host.Set(Chatbox, "chatText", Child<TextMeshProUGUI>(canvas, "ChatText"));
            Host.Set(Chatbox, "chatInputText", Child<TMP_InputField>(canvas, "ChatInput"));
            Host.Set(Chatbox, "sendText", Child<Button>(canvas, "Send"));
        }

        /// <summary>The remote players' parent, with the remote-player prefab: its avatar, its
        /// position playback and its chat bubbles.</summary>
        public NetworkPlayerManager BuildNetworkPlayers()
        {
            GameObject remote = Host.Prefab("NetworkPlayer", root =>
            {
                // The remote prefab gets its own Body child as the avatar parent, as the local
                // player has.
                var body = new GameObject("Body").transform;
                body.SetParent(root.transform, false);
                var equipment = root.AddComponent<NetworkPlayerAvatarEquipment>();
                Host.Set(equipment, "gameApi", GameApi);
                Host.Set(equipment, "avatarDetailPack", AvatarDetailPack);
                Host.Set(equipment, "avatarParent", body);
                var dummy = root.AddComponent<DummyNetworkPlayer>();
                Host.Set(dummy, "ultraverseSignalRClient", SignalRClient);
                Host.Set(dummy, "networkPlayerAvatarEquipment", equipment);
                // A mask value of 1 sets only bit 0, so groundLayer covers Unity's Default layer
                // alone.
                Host.Set(dummy, "groundLayer", (LayerMask)1);
                // Remote players get chat bubbles the same way as the local player.
                AddPlayerChat(root);
            });
            NetworkPlayers = new GameObject("NetworkPlayers").AddComponent<NetworkPlayerManager>();
            Host.Set(NetworkPlayers, "ultraverseSignalRClient", SignalRClient);
            Host.Set(NetworkPlayers, "dummyNetworkPlayerPrefab", remote.GetComponent<DummyNetworkPlayer>());
            return NetworkPlayers;
        }

        private void AddPlayerChat(GameObject player)
        {
            // Each call builds a new bubble prefab, so the local player and the remote player
            // prefab get separate ones.
            GameObject bubble = Host.Prefab("OnHeadChatbox", root =>
            {
                root.AddComponent<RectTransform>();
                root.AddComponent<Canvas>();
                root.AddComponent<CanvasGroup>();
                root.AddComponent<OnHeadChatbox>().Textbox = Child<TextMeshProUGUI>(root, "Text");
            });
            var chat = player.AddComponent<PlayerChat>();
            Host.Set(chat, "ultraverseSignalRClient", SignalRClient);
            Host.Set(chat, "chatBox", bubble.GetComponent<OnHeadChatbox>());
            // The bubble offset is 2.2 units straight up.
            Host.Set(chat, "offset", new Vector3(0f, 2.2f, 0f));
        }
    }
}
