/*
 * Creates the city's map assets and map popup. CreateMapAssets gives the blocks six placeholder
 * group icons and builds one special place and one block group tile prefab. It then creates the
 * menu popup manager with a Map popup prefab. BuildMapPopup, BuildListMap, BuildGpsMap and
 * AddTeleport build that prefab's two map views, each wired to the shared blocks, constructions
 * and game API. BuildCityUi makes the UI canvas with its message box, and the two Child overloads
 * create the named child objects that every builder method uses.
 */
using City.Block;
using City.Zone;
using Ricimi;
using StandIn;
using TMPro;
using Ui;
using Ui.Map;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Gps = Ui.Map.GpsMap;
using List = Ui.Map.ListMap;

namespace Example
{
    /// <summary>
    /// The city map: the map popup the menu opens (MapTypeSelect with its list and GPS map prefabs),
    /// the special places, the blocks' group icons and map tiles, and the city's UI canvas with its
    /// message box.
    /// </summary>
    public sealed partial class CityWorld
    {
        public MenuPopupManager MenuPopupManager;
        public SpecialPlacePack SpecialPlacePack;
        public BlocksPrefabPack BlocksPrefabPack;
        public Canvas UiCanvas;

        /// <summary>The name of the GPS map's zoom action.</summary>
        public const string MapZoom = "Map Zoom";

        private void CreateMapAssets()
        {
            var icons = new System.Collections.Generic.List<Sprite>();
            // Adds one 1x1 sprite per group for groups 1 to 6, so the list holds six icons in
            // group order. Each sprite covers its whole texture, with the pivot at the bottom-left
            // corner.
            for (int group = 1; group <= 6; group++) icons.Add(Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero));
            Host.Set(Blocks, "GroupIcons", icons);
            // Array.Find gives null when no zone has Id 2, and the special place then gets a null
            // ZoneDetail.
            ZoneDetail zone2 = System.Array.Find(ZoneDetailPack.ZoneDetails, z => z.Id == 2);
            // A single special place, Fountain, with Id 1, spawns at x 220 and z 30 on the ground,
            // turned 180 degrees about Y.
            SpecialPlacePack = Host.CreateAsset<SpecialPlacePack>(("SpecialPlaces", new[]
            {
                Host.CreateAsset<SpecialPlace>(("Id", 1), ("Name", "Fountain"), ("SpawnPosition", new Vector3(220f, 0f, 30f)), ("SpawnRotation", new Vector3(0f, 180f, 0f)), ("ZoneDetail", zone2))
            }));
            // A single tile entry covers groups 1 to 6 from the CSV, so every group uses the same
            // GPS LandItem prefab with its Fill image.
            var tiles = new BlockGroupPrefab();
            Host.Set(tiles, "GroupIdsCSV", "1,2,3,4,5,6");
            Host.Set(tiles, "MapPrefab", Host.Prefab("GpsLandItem", root => Host.Set(root.AddComponent<Gps.LandItem>(), "fill", Child<Image>(root, "Fill"))).GetComponent<Gps.LandItem>());
            BlocksPrefabPack = Host.CreateAsset<BlocksPrefabPack>(("BlockGroupPrefabs", new[] { tiles }));
            // The popup manager is set before the Map prefab is built, because AddTeleport,
            // reached from BuildMapPopup, passes MenuPopupManager on to TeleportToLand.
            MenuPopupManager ??= Host.CreateAsset<MenuPopupManager>(("blocks", Blocks));
            Host.Set(MenuPopupManager, "mapPrefab", Host.Prefab("Map", BuildMapPopup).GetComponent<Popup>());
        }

        private void BuildMapPopup(GameObject root)
        {
            root.AddComponent<Popup>();
            var select = root.AddComponent<MapTypeSelect>();
            // The two map-type buttons sit under MapTypes, which is also handed over as their
            // parent object.
            GameObject types = Child<RectTransform>(root, "MapTypes").gameObject;
            Host.Set(select, "mapContainer", Child<RectTransform>(root, "MapContainer"));
            Host.Set(select, "mapTypeButtonsParent", types);
            Host.Set(select, "listMapButton", Child<Button>(types, "ListMapButton"));
            Host.Set(select, "gpsMapButton", Child<Button>(types, "GpsMapButton"));
            // Each map view is a separate prefab, built by its own method.
            Host.Set(select, "listMapPrefab", Host.Prefab("ListMap", BuildListMap).GetComponent<List.ListMap>());
            Host.Set(select, "gpsMapPrefab", Host.Prefab("GpsMap", BuildGpsMap).GetComponent<Gps.GpsMap>());
        }

        private void BuildListMap(GameObject root)
        {
            // The list map carries the land generator and TeleportToLand on its root, while zones
            // and lands fill separate child lists.
            root.AddComponent<List.ListMap>();
            var lands = root.AddComponent<List.LandGenerator>();
            AddTeleport(root);
            var zones = Child<List.ZoneGenerator>(root, "Zones");
            Host.Set(zones, "blocks", Blocks);
            // The zone generator uses itself as the content parent and also holds the ToggleGroup
            // for its items.
            Host.Set(zones, "contentParent", zones.transform);
            Host.Set(zones, "zoneToggleGroup", zones.gameObject.AddComponent<ToggleGroup>());
            Host.Set(zones, "zoneListItemPrefab", Host.Prefab("ZoneItem", item =>
            {
                var zone = item.AddComponent<List.ZoneItem>();
                item.AddComponent<List.ZoneSelectEvent>();
                Host.Set(zone, "zoneLabel", Child<TextMeshProUGUI>(item, "Label"));
                Host.Set(zone, "icon", Child<Image>(item, "Icon"));
            }).GetComponent<List.ZoneItem>());
            // The Lands child is both the parent of the land rows and their ToggleGroup.
            var content = Child<ToggleGroup>(root, "Lands");
            Host.Set(lands, "blocks", Blocks);
            Host.Set(lands, "constructions", Constructions);
            Host.Set(lands, "gameApi", GameApi);
            Host.Set(lands, "contentParent", content.transform);
            Host.Set(lands, "landToggleGroup", content);
            Host.Set(lands, "specialPlacePack", SpecialPlacePack);
            Host.Set(lands, "searchInput", Child<TMP_InputField>(root, "Search"));
            Host.Set(lands, "landItemPrefab", Host.Prefab("LandItem", item =>
            {
                var land = item.AddComponent<List.LandItem>();
                item.AddComponent<List.LandSelectEvent>();
                // Each label child is named after the field it fills, so blockLabel, zoneLabel,
                // nftAddressLabel and fillPercentLabel become four children with those names.
                foreach (string label in new[] { "blockLabel", "zoneLabel", "nftAddressLabel", "fillPercentLabel" }) Host.Set(land, label, Child<TextMeshProUGUI>(item, label));
                Host.Set(land, "fillIcon", Child<Image>(item, "FillIcon"));
            }).GetComponent<List.LandItem>());
            Host.Set(lands, "specialPlaceItemPrefab", Host.Prefab("SpecialPlaceItem", item =>
            {
                Host.Set(item.AddComponent<List.SpecialPlaceItem>(), "titleLabel", Child<TextMeshProUGUI>(item, "Title"));
                item.AddComponent<List.SpecialPlaceSelectEvent>();
            }).GetComponent<List.SpecialPlaceItem>());
        }

        private void BuildGpsMap(GameObject root)
        {
            var map = root.AddComponent<Gps.GpsMap>();
            GameObject zones = Child<RectTransform>(root, "Zones").gameObject;
            // Two ZoneItem children are created under Zones and set to no field here;
            // zoneContainer is their parent.
            foreach (string name in new[] { "Blocks 1-4", "Blocks 6" }) Child<Gps.ZoneItem>(zones, name);
            // Blocks holds a ScrollRect whose Content child is the ToggleGroup, and BlockParent
            // under Content is handed over as blockParent.
            var scroll = Child<ScrollRect>(root, "Blocks");
            var content = Child<ToggleGroup>(scroll.gameObject, "Content");
            GameObject actions = AddTeleport(root);
            Host.Set(map, "blocks", Blocks);
            Host.Set(map, "constructions", Constructions);
            Host.Set(map, "gameApi", GameApi);
            Host.Set(map, "blocksPrefabPack", BlocksPrefabPack);
            Host.Set(map, "zoneContainer", zones);
            Host.Set(map, "blockContainer", scroll.gameObject);
            Host.Set(map, "actionButtonsContainer", actions);
            Host.Set(map, "blockParent", Child<RectTransform>(content.gameObject, "BlockParent"));
            Host.Set(map, "scrollRect", scroll);
            Host.Set(map, "zoom", new InputAction(MapZoom));
            // The block list and the teleport actions start hidden, leaving only Zones visible.
            scroll.gameObject.SetActive(false);
            actions.SetActive(false);
        }

        /// <summary>TeleportToLand on the map's root, with its button and selected label under an Actions object.</summary>
        private GameObject AddTeleport(GameObject root)
        {
            // Returns Actions so the GPS map can hide it and pass it on as its action container;
            // the list map ignores the return value.
            var teleport = root.AddComponent<List.TeleportToLand>();
            GameObject actions = Child<RectTransform>(root, "Actions").gameObject;
            Host.Set(teleport, "blocks", Blocks);
            Host.Set(teleport, "menuPopupManager", MenuPopupManager);
            Host.Set(teleport, "teleportManager", TeleportManager);
            Host.Set(teleport, "teleport", Child<Button>(actions, "Teleport"));
            Host.Set(teleport, "blockNameShow", Child<TextMeshProUGUI>(actions, "Selected"));
            return actions;
        }

        /// <summary>The city's UI canvas and its message box.</summary>
        private void BuildCityUi()
        {
            // The canvas is a root object. MessageBox under it gets a Text child and an Image on
            // itself as MessageParent.
            UiCanvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
            var box = Child<MessageBox>(UiCanvas.gameObject, "MessageBox");
            box.Text = Child<TextMeshProUGUI>(box.gameObject, "Text");
            box.MessageParent = box.gameObject.AddComponent<Image>();
        }

        /// <summary>
        /// Forwards to the GameObject overload with the transform's object.
        /// </summary>
        private static T Child<T>(Transform parent, string name) where T : Component => Child<T>(parent.gameObject, name);

        private static T Child<T>(GameObject parent, string name) where T : Component
        {
            // Always creates a new object, even when parent already has a child with that name,
            // and each one gets a RectTransform.
            var child = new GameObject(name, typeof(RectTransform));
            // Passing false keeps the local position, rotation and scale as created, so the new
            // child sits at its parent's origin.
            child.transform.SetParent(parent.transform, false);
            // A T that is already on the new object, such as RectTransform, is returned as it is,
            // and anything else is added. Child<RectTransform> therefore gives a plain named
            // child.
            return child.GetComponent<T>() ?? child.AddComponent<T>();
        }
    }
}
