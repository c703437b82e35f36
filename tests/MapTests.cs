/*
 * Drives the in-game map popup end to end. Each test saves buildings on one block, signs in, waits
 * for the city and opens the map through the popup manager, then picks the list or GPS variant.
 * The list tests check zone rows, block and place rows with their search filter, and which picked
 * row a teleport uses. The GPS tests check block layout, fill tint, zoom toggling and teleport.
 * Every teleport goes through one helper that waits for the player to reach the expected spot and
 * then checks that the whole map popup closed.
 */
using System.Linq;
using StandIn;
using TMPro;
using Ui;
using Ui.Map;
using Ui.PauseMenu;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Gps = Ui.Map.GpsMap;
using List = Ui.Map.ListMap;
using Vector3 = UnityEngine.Vector3;

namespace Tests
{
    public class MapTests : CityTest
    {
        /// <summary>
        /// Set by OpenMap and read by the teleport helper and the assertions, so OpenMap must run
        /// first in each test.
        /// </summary>
        private GameObject player;

        /// <summary>Someone built count models on the block; alice signs in; the city is up; the map popup opens with the given map.</summary>
        private MapTypeSelect OpenMap(string block, int count, string mapButton)
        {
            // Every saved building is the same unrotated, unit-scale box at the origin. Only the
            // count matters, since it drives the block's fill: 30 boxes read as "30 %" in the list
            // test.
            var building = new global::Server.BuildingDto("box", "basic", null, null, new(0, 0, 0), new(0, 0, 0), new(1, 1, 1));
            Store.SaveConstruction(new global::Server.ConstructionDto(block, Enumerable.Repeat(building, count).ToList()));
            SignIn();
            // Waits until the city reports exactly one block with buildings, so the map opens only
            // after the saved construction has loaded.
            Host.RunUntil(() => World.Constructions.BuildingsCount.Count == 1);
            player = GameObject.Find("Player");

            // Opens the map menu directly rather than by key. The frame after it lets the type
            // selector exist before it is looked up.
            World.MenuPopupManager.OpenClose(World.UiCanvas.transform, GameMenu.Map);
            Host.Frame();
            var select = World.UiCanvas.GetComponentInChildren<MapTypeSelect>();
            // Picking a type must hide the type buttons and put exactly one map into the
            // container. The following frame lets that map set itself up before the caller
            // searches it.
            Assert.True(Host.ClickButton(select.transform.Find("MapTypes/" + mapButton).GetComponent<Button>()));
            Assert.False(select.transform.Find("MapTypes").gameObject.activeSelf);
            Assert.Equal(1, select.transform.Find("MapContainer").childCount);
            Host.Frame();
            return select;
        }

        /// <summary>
        /// Returns the names of the active direct children in sibling order. Rows the search hides
        /// are inactive, so this is what the filter leaves visible.
        /// </summary>
        private static string[] Rows(Transform content) => content.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();

        private static void Click(Transform row) => Host.ClickObject(row.gameObject);

        private void TeleportAndWait(Transform map, Vector3 expected)
        {
            Assert.True(Host.ClickButton(map.Find("Actions/Teleport").GetComponent<Button>()));
            // Exact vector equality is used, so the expected value must be the teleport target
            // itself, and the wait ends only once the player stands on it.
            Host.RunUntil(() => player.transform.position == expected);
            Host.Frame();
            // After a teleport the whole map popup is gone and no sub menu counts as open.
            Assert.Null(World.UiCanvas.GetComponentInChildren<MapTypeSelect>());
            Assert.False(World.MenuPopupManager.IsSubMenuOpened);
        }

        [Fact]
        public void ListMapListsZonesPlacesAndBlocksAndTeleportsToThePickedPlace()
        {
            Transform map = OpenMap("A2", 30, "ListMapButton").GetComponentInChildren<List.ListMap>().transform;
            Transform zones = map.Find("Zones"), lands = map.Find("Lands");
            var search = map.Find("Search").GetComponent<TMP_InputField>();

            // Teleport with nothing picked moves no one. It only raises the message box with this
            // text.
            Assert.True(Host.ClickButton(map.Find("Actions/Teleport").GetComponent<Button>()));
            Assert.Equal("You must select a land or place to teleport.", MessageBox.Instance.Text.text);
            Assert.True(MessageBox.Instance.gameObject.activeSelf);

            List.ZoneItem[] zoneRows = zones.GetComponentsInChildren<List.ZoneItem>();
            Assert.Equal(new[] { "Zone 1", "Zone 2" }, zoneRows.Select(z => z.transform.Find("Label").GetComponent<TextMeshProUGUI>().text));
            Assert.Same(World.Blocks.GroupIcons[5], zoneRows[1].transform.Find("Icon").GetComponent<Image>().sprite);

            Click(zoneRows[0].transform);
            Host.Frame();
            // Picking Zone 1 lists its blocks sorted by name. A2 shows its 30 buildings as "30 %"
            // and a fill amount of 0.3, while A1 with none reads "0 %".
            Assert.Equal(new[] { "A1", "A2", "B1", "C1" }, Rows(lands));
            Transform a2 = lands.Find("A2");
            Assert.Equal(new[] { "A2", "Zone 1", "0xA2", "30 %" }, new[] { "blockLabel", "zoneLabel", "nftAddressLabel", "fillPercentLabel" }.Select(l => a2.Find(l).GetComponent<TextMeshProUGUI>().text));
            Assert.Equal(0.3f, a2.Find("FillIcon").GetComponent<Image>().fillAmount, 4);
            Assert.Equal("0 %", lands.Find("A1/fillPercentLabel").GetComponent<TextMeshProUGUI>().text);
            // The search ignores surrounding spaces and case. " a" keeps only A1 and A2, and "ZONE
            // 1" keeps every row through their shared zone label.
            search.text = " a";
            Assert.Equal(new[] { "A1", "A2" }, Rows(lands));
            search.text = "ZONE 1";
            Assert.Equal(new[] { "A1", "A2", "B1", "C1" }, Rows(lands));

            Click(zoneRows[1].transform);
            Host.Frame();
            // Switching zone clears the search text, and the second zone lists its place,
            // Fountain, ahead of its blocks.
            Assert.Equal("", search.text);
            Assert.Equal(new[] { "Fountain", "F1", "F2" }, Rows(lands));
            // With "f2" the Fountain place row stays visible while the blocks narrow to F2.
            search.text = "f2";
            Assert.Equal(new[] { "Fountain", "F2" }, Rows(lands));

            // F2 is picked and then Fountain, and the last pick wins: the teleport lands at the
            // place's position in zone 2, facing 180 degrees, not at F2.
            Click(lands.Find("F2"));
            Assert.Equal("F2 selected", map.Find("Actions/Selected").GetComponent<TextMeshProUGUI>().text);
            Click(lands.Find("Fountain"));
            TeleportAndWait(map, new Vector3(220f, 0f, 30f));
            Assert.Equal(2, World.GameSceneManager.CurrentZoneId);
            Assert.Equal(180f, player.transform.eulerAngles.y, 3);
        }

        [Fact]
        public void ListMapTeleportsToTheBlockPickedAfterAPlaceInAnotherZone()
        {
            // One building is enough here, since the test is about which pick the teleport uses,
            // not about fill.
            Transform map = OpenMap("A2", 1, "ListMapButton").GetComponentInChildren<List.ListMap>().transform;
            List.ZoneItem[] zoneRows = map.Find("Zones").GetComponentsInChildren<List.ZoneItem>();
            // A place is picked in zone 2, then a block after switching to zone 1. The teleport
            // must go to that block in zone 1, so the zone switch must not leave the earlier place
            // as the target.
            Click(zoneRows[1].transform);
            Host.Frame();
            Click(map.Find("Lands/Fountain"));
            Click(zoneRows[0].transform);
            Host.Frame();
            Click(map.Find("Lands/A2"));
            Assert.Equal("A2 selected", map.Find("Actions/Selected").GetComponent<TextMeshProUGUI>().text);
            TeleportAndWait(map, new Vector3(40f, 0f, -18f));
            Assert.Equal(1, World.GameSceneManager.CurrentZoneId);
        }

        [Fact]
        public void GpsMapLaysOutAZonesBlocksZoomsAndTeleportsToThePickedBlock()
        {
            // Buildings go on F1, so the GPS view of zone 2 shows one filled block and one empty
            // one.
            Transform map = OpenMap("F1", 30, "GpsMapButton").GetComponentInChildren<Gps.GpsMap>().transform;
            Gps.ZoneItem[] zoneItems = map.GetComponentsInChildren<Gps.ZoneItem>();
            Assert.Equal(new[] { 1, 2 }, zoneItems.Select(z => z.ZoneId));

            // Clicking the second zone item swaps the zone list for the action bar and lays out
            // that zone's blocks.
            Host.ClickButton(zoneItems[1].GetComponent<Button>());
            Host.Frame();
            Assert.False(map.Find("Zones").gameObject.activeSelf);
            Assert.True(map.Find("Actions").gameObject.activeSelf);
            Transform blockParent = map.Find("Blocks/Content/BlockParent");
            Assert.Equal(new[] { "F1", "F2" }, Rows(blockParent));
            Transform f1 = blockParent.Find("F1"), f2 = blockParent.Find("F2");
            // The block markers sit 40 apart along x at fixed screen positions. F1 is turned 180
            // degrees while F2 stays unrotated.
            Assert.Equal(new Vector3(620f, 360f, 0f), f1.position);
            Assert.Equal(new Vector3(660f, 360f, 0f), f2.position);
            Assert.Equal(180f, f1.eulerAngles.z, 3);
            Assert.Equal(0f, Mathf.DeltaAngle(0f, f2.eulerAngles.z), 3);
            // F1, which holds the 30 boxes, is tinted (0, 0.7, 0), with green rounded to four
            // places to absorb float error. The empty F2 stays white.
            Color tint = f1.Find("Fill").GetComponent<Image>().color;
            Assert.Equal((0f, 0.7f, 0f), (tint.r, (float)System.Math.Round(tint.g, 4), tint.b));
            Assert.Equal(Color.white, f2.Find("Fill").GetComponent<Image>().color);

            // The zoom action toggles the block parent between half and full scale. The first
            // press is asserted to return 1 and halves the scale; the second restores it.
            Assert.Equal(1, Host.PerformAction(Example.CityWorld.MapZoom));
            Assert.Equal(Vector3.one / 2, blockParent.localScale);
            Host.PerformAction(Example.CityWorld.MapZoom);
            Assert.Equal(Vector3.one, blockParent.localScale);

            Click(f2);
            Assert.Equal("F2 selected", map.Find("Actions/Selected").GetComponent<TextMeshProUGUI>().text);
            TeleportAndWait(map, new Vector3(240f, 0f, 18f));
            Assert.Equal(2, World.GameSceneManager.CurrentZoneId);
            // Facing is compared by the forward vector within a tolerance, because a yaw of 180
            // degrees can come back as different but equal Euler angles.
            Assert.True((player.transform.forward - new Vector3(0f, 0f, -1f)).magnitude < 1e-4f);
        }

        [Fact]
        public void GpsMapZoomsOncePerPressAfterBeingHiddenAndShownAgain()
        {
            Transform map = OpenMap("F1", 1, "GpsMapButton").GetComponentInChildren<Gps.GpsMap>().transform;
            // Hiding and showing the map runs its disable and enable path once more. A single zoom
            // press must still halve the scale; a press handled twice would toggle it back to
            // full.
            map.gameObject.SetActive(false);
            map.gameObject.SetActive(true);
            Host.PerformAction(Example.CityWorld.MapZoom);
            Assert.Equal(Vector3.one / 2, map.Find("Blocks/Content/BlockParent").localScale);
        }
    }
}
