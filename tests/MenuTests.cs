/*
 * Checks the pause menu and the popups it leads to, which appear as clones under the pause menu
 * transform. The base class gives each test helpers to find a popup clone, press a bound key and
 * wait a frame, click a named child and read a label. The tests sign in, press keys or click
 * buttons, and assert on which popups exist, the menu manager's flags and the message box. The
 * land list tests first grant blocks to the user, then open the list with the build key.
 */
using System.Linq;
using Example;
using StandIn;
using TMPro;
using Ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using SceneManagement = City.SceneManagement;

namespace Tests
{
    /// <summary>A test that signs in and has the city up, with its menus under the pause menu.</summary>
    public abstract class MenuTest : CityTest
    {
        /// <summary>
        /// Instantiated prefabs carry the "(Clone)" suffix, so the popup is found by its name plus
        /// that suffix. Null means the popup is not open.
        /// </summary>
        protected Transform Popup(string name) => World.PauseMenu.transform.Find(name + "(Clone)");

        /// <summary>
        /// The frame after the action lets the popup manager create or destroy popups before the
        /// assertions run.
        /// </summary>
        protected void Press(string key)
        {
            Host.PerformAction(key);
            Host.Frame();
        }

        /// <summary>
        /// Asserts that the host found something to click at that path, so a missing or blocked
        /// button fails right here.
        /// </summary>
        protected static void Click(Transform parent, string path) => Assert.NotNull(Host.ClickObject(parent.Find(path).gameObject));

        protected static string Text(Transform parent, string path) => parent.Find(path).GetComponent<TMP_Text>().text;
    }

    public class MenuTests : MenuTest
    {
        [Fact]
        public void PauseKeyAndCloseButtonOpenAndCloseThePauseMenu()
        {
            SignIn();
            Press(CityWorld.PauseKey);
            Assert.True(World.MenuPopupManager.IsMenuOpened);
            Assert.True(Popup("PausePopup").gameObject.activeSelf);
            // Pressing pause again closes the menu and removes the popup object rather than just
            // hiding it.
            Press(CityWorld.PauseKey);
            Assert.False(World.MenuPopupManager.IsMenuOpened);
            Assert.Null(Popup("PausePopup"));

            Press(CityWorld.PauseKey);
            // The popup's Close button has the same effect and leaves no child under the pause
            // menu.
            Click(Popup("PausePopup"), "Close");
            Host.Frame();
            Assert.False(World.MenuPopupManager.IsMenuOpened);
            Assert.Equal(0, World.PauseMenu.transform.childCount);
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void NoMenuOpensInBuildModeOrWhileThePopupManagerIsDisabled(bool buildMode, bool disabled)
        {
            SignIn();
            // Each case blocks menus in one way: build mode is on, or the popup manager is
            // disabled. Neither the pause, avatar nor map key may then open anything.
            SceneManagement.Instance.IsInBuildMode = buildMode;
            if (disabled) World.MenuPopupManager.Disable();
            Press(CityWorld.PauseKey);
            Press(CityWorld.AvatarKey);
            Press(CityWorld.MapKey);
            Assert.False(World.MenuPopupManager.IsMenuOpened);
            Assert.Equal(0, World.PauseMenu.transform.childCount);
        }

        [Fact]
        public void MenuButtonsAndKeysOpenOnePopupAtATimeAndExitQuits()
        {
            SignIn();
            Press(CityWorld.PauseKey);
            // Opening the map from the pause popup replaces that popup. The pause popup goes away
            // and the menu flag drops, while the map stays as the only open popup.
            Click(Popup("PausePopup"), "Map");
            Host.Frame();
            Assert.Null(Popup("PausePopup"));
            Assert.False(World.MenuPopupManager.IsMenuOpened);
            Assert.True(Popup("Map").gameObject.activeSelf);

            // The avatar key replaces the map so only one popup exists. A second press closes it
            // and clears the sub menu flag.
            Press(CityWorld.AvatarKey);
            Assert.Equal(new[] { "AvatarMenu(Clone)" }, World.PauseMenu.transform.Cast<Transform>().Select(t => t.name));
            Press(CityWorld.AvatarKey);
            Assert.Equal(0, World.PauseMenu.transform.childCount);
            Assert.False(World.MenuPopupManager.IsSubMenuOpened);

            Press(CityWorld.PauseKey);
            // Exit asks the host to quit and leaves no popup behind.
            Click(Popup("PausePopup"), "Exit");
            Host.Frame();
            Assert.True(Host.QuitCalled);
            Assert.Equal(0, World.PauseMenu.transform.childCount);
        }

        [Theory]
        [InlineData("Settings", "coming soon")]
        [InlineData("Build", "You don't own any land.")]
        public void SettingsAndBuildWithoutLandShowAMessageThatHidesAfterItsDelay(string menu, string message)
        {
            SignIn();
            Press(CityWorld.PauseKey);
            Click(Popup("PausePopup"), menu);
            Host.Frame();
            Assert.Equal(message, MessageBox.Instance.Text.text);
            Assert.Equal(0, World.PauseMenu.transform.childCount);
            // The message is still up at 1.9 seconds and gone by 2.1, so it hides somewhere
            // between the two.
            Host.RunFor(1.9f);
            Assert.True(MessageBox.Instance.gameObject.activeSelf);
            Host.RunFor(0.2f);
            Assert.False(MessageBox.Instance.gameObject.activeSelf);
        }

        private Transform OpenLandList(params string[] blocks)
        {
            // Blocks are granted in the order given, but the list sorts them, so callers may pass
            // them in any order.
            foreach (string block in blocks) Store.GrantBlock("alice", block);
            SignIn();
            Press(CityWorld.BuildKey);
            return Popup("LandList");
        }

        private static string[] Rows(Transform lands) => lands.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();

        [Fact]
        public void LandListShowsTheOwnedBlocksAndFiltersByTitleOrZone()
        {
            Transform list = OpenLandList("F1", "B1", "A2");
            Transform lands = list.Find("Lands");
            // Three owned blocks give a count of "3" and rows sorted by name. F1's row reports
            // Zone 2.
            Assert.Equal("3", Text(list, "Count"));
            Assert.Equal(new[] { "A2", "B1", "F1" }, Rows(lands));
            Assert.Equal(new[] { "F1", "Zone 2", "0xF1" }, new[] { "blockLabel", "zoneLabel", "nftAddressLabel" }.Select(l => Text(lands, "F1/" + l)));
            Assert.Same(World.Blocks.GroupIcons[1], lands.Find("B1/Icon").GetComponent<Image>().sprite);

            var search = list.Find("Search").GetComponent<TMP_InputField>();
            // The search trims and ignores case. It matches the zone label (" ZONE 2 " keeps only
            // F1) or the block name ("b" keeps only B1), and an empty search shows all rows again.
            search.text = " ZONE 2 ";
            Assert.Equal(new[] { "F1" }, Rows(lands));
            search.text = "b";
            Assert.Equal(new[] { "B1" }, Rows(lands));
            search.text = "";
            Assert.Equal(new[] { "A2", "B1", "F1" }, Rows(lands));
        }

        [Theory]
        [InlineData("teleport", "You must select a land to teleport.")]
        [InlineData("builder", "Select a land to build or press escape to leave.")]
        [InlineData("torneZa", "Select a land to build or press escape to leave.")]
        public void LandListActionsAskToSelectALandFirst(string button, string message)
        {
            // With a land owned but none selected, each action only shows its message. The list
            // stays open and build mode stays off.
            Transform list = OpenLandList("A2");
            Click(list, button);
            Host.Frame();
            Assert.Equal(message, MessageBox.Instance.Text.text);
            Assert.True(MessageBox.Instance.gameObject.activeSelf);
            Assert.NotNull(Popup("LandList"));
            Assert.False(SceneManagement.Instance.IsInBuildMode);
        }

        [Fact]
        public void TeleportTakesThePlayerToTheSelectedLand()
        {
            Transform list = OpenLandList("A2", "F1");
            // Selecting F1 and then teleporting moves the player to F1's position in zone 2 and
            // closes the list.
            Click(list, "Lands/F1");
            Click(list, "teleport");
            GameObject player = GameObject.Find("Player");
            Host.RunUntil(() => player.transform.position == new Vector3(200f, 0f, -18f));
            Assert.Equal(2, World.GameSceneManager.CurrentZoneId);
            Assert.Null(Popup("LandList"));
        }

        [Fact]
        public void AdvancedEditorWithoutItsPurchaseSaysSoAndTheMessageLinksToTheShop()
        {
            Transform list = OpenLandList("A2");
            Click(list, "Lands/A2");
            Click(list, "torneZa");
            TextMeshProUGUI text = MessageBox.Instance.Text;
            // Without the purchase, the editor button shows a message and does not start editing
            // the block.
            Assert.StartsWith("You did not purchase torneza for this block.", text.text);
            Assert.Null(World.TorneZaData.EditingBlockDto);

            // Clicking the message's first link opens the shop URL. The first URL the host
            // recorded is left out of the comparison.
            Host.MoveMouse(Host.LinkScreenPoint(text, 0));
            Host.PointerClick(text.gameObject);
            Assert.Equal(new[] { "https://store.example/torneza" }, Host.OpenedUrls.Skip(1));
        }
    }
}
