/*
 * Runs two clients against the same in-process hub and checks what each sees of the other. This
 * covers movement and jump animation, equipped avatar parts, zone membership, disconnect on quit,
 * and chat both in the box and over heads. Most tests call StartBoth first, which sets the second
 * client, the local player and the blue material. The properties and helpers read connection ids,
 * remote player objects and chat widgets from those. Waits use the host's run-until loop, because
 * hub messages arrive over frames rather than on the calling line.
 */
using System.Collections.Generic;
using System.Linq;
using World = Belvevik.DTO.World;
using Cysharp.Threading.Tasks;
using CustomAvatar;
using Example;
using Player;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Two clients on the in-process hub: alice runs the city as the program starts it, bob has
    /// his own assets and remote players in the same world.
    /// </summary>
    public class MultiplayerTests : CityTest
    {
        private CityWorld bob;
        private GameObject player;
        /// <summary>
        /// Dressed sets this for both clients, so it holds the material from the last avatar built,
        /// which is the second client's.
        /// </summary>
        private Material blue;

        private string Alice => World.SignalRClient.ConnectionId;

        private string Bob => bob.SignalRClient.ConnectionId;

        /// <summary>
        /// Finds the remote player object that one client shows for a connection id, or null when
        /// that client has none. The tests use it to wait for joins and leaves.
        /// </summary>
        private static DummyNetworkPlayer RemoteOf(CityWorld seer, string id) => seer.NetworkPlayers.GetComponentsInChildren<DummyNetworkPlayer>().FirstOrDefault(x => x.Id == id);

        private TextMeshProUGUI ChatText => World.Chatbox.transform.Find("ChatText").GetComponent<TextMeshProUGUI>();

        private TMP_InputField ChatInput => World.Chatbox.transform.Find("ChatInput").GetComponent<TMP_InputField>();

        /// <summary>Alice's city started as Login starts it; bob connected and in zone 1; each sees the other.</summary>
        private void StartBoth()
        {
            // The dressed avatar goes into the first client's pack before its city starts, so the
            // pack is complete when loaded.
            World.AvatarDetailPack.AvatarDetails.Add(Dressed());
            StartCityAs("alice");
            player = GameObject.Find("Player");

            // The second client gets its own assets under the same root, a token naming it, and
            // its own network player container.
            bob = CityWorld.CreateAssets(Root);
            bob.AvatarDetailPack.AvatarDetails.Add(Dressed());
            bob.Token.SetToken("bob");
            Host.Build(() => bob.BuildNetworkPlayers());
            UniTask start = bob.SignalRClient.Start();
            // Start is awaited by polling the task status. The client then joins Zone1, and the
            // wait ends only when each client shows the other.
            Host.RunUntil(() => start.Status != UniTaskStatus.Pending);
            bob.SignalRClient.JoinZone("Zone1");
            Host.RunUntil(() => RemoteOf(World, Bob) != null && RemoteOf(bob, Alice) != null);
        }

        /// <summary>A second avatar with an animator and a hat whose second material is blue.</summary>
        private AvatarDetail Dressed()
        {
            blue = new Material(Shader.Find("Standard")) { name = "Blue" };
            // The hat lists two materials; the saved avatar picks index 1, which is the blue one.
            var hat = Host.CreateAsset<BodyPart>(("Id", "Hat"), ("Materials", new List<Material> { new Material(Shader.Find("Standard")), blue }));
            var detail = new AvatarDetail();
            Host.Set(detail, "Name", "Dressed");
            // The prefab carries an Animator, which the remote's speed and jump checks read, and a
            // child named Hat with a skinned renderer, which receives the chosen material.
            Host.Set(detail, "Model", Host.Prefab("Dressed", root =>
            {
                root.AddComponent<Animator>();
                new GameObject("Hat").AddComponent<SkinnedMeshRenderer>().transform.SetParent(root.transform);
            }));
            Host.Set(detail, "Head", new[] { hat });
            foreach (string group in new[] { "BodyTop", "BodyBottom", "Accessory" }) Host.Set(detail, group, new BodyPart[0]);
            return detail;
        }

        [Fact]
        public void PlayersSeeEachOtherWalkAndJump()
        {
            Store.SaveAvatar("alice", new global::Server.UserAvatarDto("Dressed", new Dictionary<string, int> { ["Hat"] = 1 }));
            StartBoth();
            DummyNetworkPlayer remote = RemoteOf(bob, Alice);

            // Moving forward must reach speed 2 both in the hub's record and in the remote
            // animator. The Animator may still be null early on, hence the null-conditional.
            Host.SendInput(player, "Move", new Vector2(0f, 1f));
            Host.RunUntil(() => Store.Player(Alice).Speed == 2f && remote.Animator?.GetFloat("Speed") == 2f);
            Host.SendInput(player, "Move", Vector2.zero);
            // After stopping, the remote copy must settle within 0.001 of the real player, and the
            // player must have moved past its zone 1 spawn.
            Host.RunUntil(() => Store.Player(Alice).Speed == 0f && remote.Animator.GetFloat("Speed") == 0f && Vector3.Distance(remote.transform.position, player.transform.position) < 0.001f);
            Assert.True(player.transform.position.x > CityWorld.SpawnOf(1).x + 0.1f);

            GameObject hat = remote.GetComponent<NetworkPlayerAvatarEquipment>().CurrentAvatar.transform.Find("Hat").gameObject;
            Assert.True(hat.activeSelf);
            // The remote hat shows material index 1 from the saved avatar. The expected material
            // is the second client's blue, because that client builds the remote.
            Assert.Same(blue, hat.GetComponent<SkinnedMeshRenderer>().sharedMaterial);
            // The first client shows only the second client, named after its connection id. That
            // client saved no avatar, so it gets one whose name starts with "Avatar".
            Assert.Equal(new[] { "NetworkPlayer-" + Bob }, World.NetworkPlayers.GetComponentsInChildren<DummyNetworkPlayer>().Select(x => x.name));
            Assert.StartsWith("Avatar", RemoteOf(World, Bob).GetComponent<NetworkPlayerAvatarEquipment>().CurrentAvatar.name);

            Host.SendInput(player, "Jump", true);
            Host.RunUntil(() => remote.Animator.GetBool("Jump"));
        }

        [Fact]
        public void AZoneChangeJoinsTheNewZoneAndLeavesTheOld()
        {
            StartBoth();
            World last = null;
            World.SignalRClient.OnWorldUpdate += world => last = world;

            // Teleporting to zone 2 must leave the first client alone in that world and remove
            // each client's view of the other.
            World.TeleportManager.ToZone(2).Forget();
            Host.RunUntil(() => World.GameSceneManager.CurrentZoneId == 2 && last?.PlayersInformation.Count == 1 && RemoteOf(bob, Alice) == null && RemoteOf(World, Bob) == null);

            Assert.Equal("Zone2", Store.Zone(Alice));
            Assert.Equal(Alice, last.PlayersInformation.Single().Id);
            // The hub's Zone1 world keeps only the second client.
            Assert.Equal(new[] { Bob }, Store.World("Zone1").PlayersInformation.Select(x => x.Id));
        }

        [Fact]
        public void QuittingStopsTheConnection()
        {
            StartBoth();
            string alice = Alice;

            // The id is read before quitting so it can be used after the disconnect. Quitting
            // stops the first client's connection: the hub drops its player and the second client
            // loses its remote but stays connected.
            Application.Quit();
            Host.RunUntil(() => !World.SignalRClient.IsConnected && RemoteOf(bob, alice) == null);

            Assert.Null(Store.Player(alice));
            Assert.True(bob.SignalRClient.IsConnected);
        }

        [Fact]
        public void StartAfterStopStillJoinsTheZoneOnAZoneChange()
        {
            StartCityAs("alice");
            // Stops and then restarts the connection; a later zone change must still register the
            // new zone in the hub.
            UniTask restart = World.SignalRClient.Stop().ContinueWith(() => World.SignalRClient.Start());
            Host.RunUntil(() => restart.Status != UniTaskStatus.Pending);

            World.TeleportManager.ToZone(2).Forget();
            Host.RunUntil(() => Store.Zone(Alice) == "Zone2", 5);
        }

        [Fact]
        public void ChatboxTypesAndSendsToEveryone()
        {
            StartBoth();
            var input = player.GetComponent<PlayerControllerInputData>();
            var group = World.Chatbox.GetComponent<CanvasGroup>();

            // The chat action focuses the input and disables the popup manager. Movement input is
            // ignored while typing, and the box turns fully opaque.
            Host.PerformAction("Chat");
            Host.SendInput(player, "Move", new Vector2(0f, 1f));
            Assert.False(input.IsMoving());
            Assert.True(World.MenuPopupManager.Disabled);
            Assert.True(ChatInput.isFocused);
            Assert.Equal(1f, group.alpha);

            // Sending escapes the tag by putting a zero-width space after "<". The line starts
            // with a two-digit time, and the sender shows as "You" for the client's own messages.
            ChatInput.text = "hi <b>";
            Host.PerformAction("Chat");
            Host.RunUntil(() => ChatText.text != "");
            Assert.Matches("^\\d\\d:\\d\\d-<color=\"orange\">You <color=\"white\">: hi <\u200Bb>$", ChatText.text);
            // After sending, movement resumes, the popup manager is enabled again, the box dims to
            // half alpha and the input clears.
            Assert.True(input.IsMoving());
            Assert.False(World.MenuPopupManager.Disabled);
            Assert.Equal(0.5f, group.alpha);
            Assert.Equal("", ChatInput.text);

            // Messages from others are appended on a new line with the sender's name.
            bob.SignalRClient.SendToAll("hello");
            Host.RunUntil(() => ChatText.text.Contains("hello"));
            Assert.Matches("\n\\d\\d:\\d\\d-<color=\"orange\">bob <color=\"white\">: hello$", ChatText.text);
        }

        [Fact]
        public void ChatboxSendsNoBlankTextShowsOnlyMessagesToEveryoneAndIgnoresEnterUnderAMenu()
        {
            StartBoth();
            // With a menu open, the chat action is ignored and does not disable the popup manager.
            World.MenuPopupManager.IsMenuOpened = true;
            Host.PerformAction("Chat");
            Assert.False(World.MenuPopupManager.Disabled);
            World.MenuPopupManager.IsMenuOpened = false;

            Host.PerformAction("Chat");
            // A blank message sent with the button clears the input and ends typing without adding
            // a line.
            ChatInput.text = "   ";
            Assert.True(Host.ClickButton(World.Chatbox.transform.Find("Send").GetComponent<Button>()));
            Assert.False(World.MenuPopupManager.Disabled);
            Assert.Equal("", ChatInput.text);

            // Zone and direct messages are not shown: after twenty more frames, only the message
            // to everyone is in the box.
            bob.SignalRClient.SendToZone("to the zone");
            bob.SignalRClient.SendToUser(Alice, "to alice");
            bob.SignalRClient.SendToAll("to all");
            Host.RunUntil(() => ChatText.text != "");
            Host.Frames(20);
            Assert.Matches("^\\d\\d:\\d\\d-<color=\"orange\">bob <color=\"white\">: to all$", ChatText.text);
        }

        [Fact]
        public void ChatBubblesShowOverTheSpeakerAndFade()
        {
            StartBoth();
            // Each client speaks once. Bubbles must appear over the local player, over the first
            // client's view of the second, and over the second client's view of the first.
            World.SignalRClient.SendToAll("from alice");
            bob.SignalRClient.SendToAll("from bob");
            OnHeadChatbox own = null, ofBob = null, ofAlice = null;
            Host.RunUntil(() => (own = player.GetComponentInChildren<OnHeadChatbox>()) != null
                && (ofBob = RemoteOf(World, Bob).GetComponentInChildren<OnHeadChatbox>()) != null
                && (ofAlice = RemoteOf(bob, Alice).GetComponentInChildren<OnHeadChatbox>()) != null);

            Assert.Equal("from alice", own.Textbox.text);
            Assert.Equal("from bob", ofBob.Textbox.text);
            Assert.Equal("from alice", ofAlice.Textbox.text);
            // The local player carries one bubble, 2.2 above its origin. The bubble then fades,
            // and both watched bubbles are later destroyed, which Unity's equality reports as
            // null.
            Assert.Single(player.GetComponentsInChildren<OnHeadChatbox>());
            Assert.Equal(new Vector3(0f, 2.2f, 0f), own.transform.localPosition);
            Host.RunUntil(() => own.GetComponent<CanvasGroup>().alpha < 1f);
            Host.RunUntil(() => own == null && ofBob == null);
        }
    }
}
