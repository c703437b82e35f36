/*
 * Builds the pause menu and the popups it leads to, and makes sure the player has an avatar
 * equipment. BuildMenus reuses or creates the UrlOpener, the TorneZaData and the player's
 * AvatarEquipment, and links the message box text to the URL opener. It gives MenuPopupManager the
 * avatar menu and land list prefabs built by BuildAvatarMenu and BuildLandList. It then creates
 * the PauseMenu under UiCanvas with its four key actions and a popup of six buttons. It expects
 * UiCanvas and MenuPopupManager to be set already, which BuildCityUi and CreateMapAssets do.
 */
using Core;
using CustomAvatar;
using Player;
using Ricimi;
using StandIn;
using TMPro;
using TorneZa;
using Ui;
using Ui.LandView;
using Ui.PauseMenu;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The city's menus: the pause menu with its keys and popup, the avatar menu and the owned-land
    /// list the popup manager opens, the link of the message box, and the player's own avatar.
    /// </summary>
    public sealed partial class CityWorld
    {
        /// <summary>The names of the pause menu's actions.</summary>
        public const string PauseKey = "Pause Menu", AvatarKey = "Avatar Menu", BuildKey = "Build Menu", MapKey = "Map Menu";

        public PauseMenu PauseMenu;
        public AvatarEquipment PlayerAvatarEquipment;
        public UrlOpener UrlOpener;
        public TorneZaData TorneZaData;

        private void BuildMenus(GameObject player)
        {
            // The ??= keeps assets already assigned and creates only the missing ones.
            UrlOpener ??= Host.CreateAsset<UrlOpener>();
            TorneZaData ??= Host.CreateAsset<TorneZaData>(("blocks", Blocks));
            // The player wears one avatar: the one another part of the city gave it, or its own here.
            PlayerAvatarEquipment = player.GetComponent<AvatarEquipment>();
            // With no equipment found, an Avatar child is made as the avatar parent, and a new
            // equipment is wired to it and to PlayerAvatar.
            if (PlayerAvatarEquipment == null)
            {
                var avatarParent = new GameObject("Avatar").transform;
                avatarParent.SetParent(player.transform, false);
                PlayerAvatarEquipment = player.AddComponent<AvatarEquipment>();
                Host.Set(PlayerAvatarEquipment, "playerAvatar", PlayerAvatar);
                Host.Set(PlayerAvatarEquipment, "avatarParent", avatarParent);
            }
            // The Text of BuildCityUi's message box gets a MessageBoxLink, which is given both
            // that text and the URL opener.
            TextMeshProUGUI message = UiCanvas.GetComponentInChildren<MessageBox>().Text;
            Host.Set(message.gameObject.AddComponent<MessageBoxLink>(), "textMeshPro", message);
            // GetComponent finds the link added one line above.
            Host.Set(message.GetComponent<MessageBoxLink>(), "urlOpener", UrlOpener);

            Host.Set(MenuPopupManager, "customAvatarPopup", Host.Prefab("AvatarMenu", BuildAvatarMenu).GetComponent<Popup>());
            Host.Set(MenuPopupManager, "landListPrefab", Host.Prefab("LandList", BuildLandList).GetComponent<Popup>());
            PauseMenu = Child<PauseMenu>(UiCanvas.gameObject, "PauseMenu");
            // The pause menu's four InputActions are created here by name only, using the
            // constants above.
            Host.Set(PauseMenu, "openKey", new InputAction(PauseKey));
            Host.Set(PauseMenu, "avatarKey", new InputAction(AvatarKey));
            Host.Set(PauseMenu, "buildKey", new InputAction(BuildKey));
            Host.Set(PauseMenu, "mapKey", new InputAction(MapKey));
            Host.Set(PauseMenu, "menuPopupManager", MenuPopupManager);
            Host.Set(PauseMenu, "popupPrefab", Host.Prefab("PausePopup", root =>
            {
                root.AddComponent<Popup>();
                // Close calls the event's Close. The other five call RaiseEvent with the button's
                // own name, so the Map button raises Map and Exit raises Exit.
                foreach (string menu in new[] { "Avatar", "Build", "Map", "Settings", "Exit", "Close" })
                {
                    var button = Child<Button>(root, menu);
                    var menuEvent = button.gameObject.AddComponent<PauseMenuEvent>();
                    if (menu == "Close") Host.AddPersistentListener(button.onClick, menuEvent, "Close");
                    else Host.AddPersistentListener(button.onClick, menuEvent, "RaiseEvent", menu);
                }
            }).GetComponent<Popup>());
        }

        /// <summary>The avatar menu: its preview with the rotate buttons, the avatar toggles and name,
        /// a row generator per body part group, and the save button.</summary>
        private void BuildAvatarMenu(GameObject root)
        {
            root.AddComponent<Popup>();
            var customAvatar = root.AddComponent<CustomAvatar.CustomAvatar>();
            // The preview is its own AvatarEquipment under the popup, separate from the player's.
            // Its Model child serves as its avatar parent and is also given to AvatarRotator.
            var preview = Child<AvatarEquipment>(root, "Preview");
            Transform model = Child<RectTransform>(preview.gameObject, "Model");
            Host.Set(preview, "playerAvatar", PlayerAvatar);
            Host.Set(preview, "avatarParent", model);
            Host.Set(root.AddComponent<AvatarRotator>(), "avatar", model.gameObject);
            Host.Set(customAvatar, "avatarEquipment", preview);
            Host.Set(customAvatar, "playerAvatar", PlayerAvatar);
            Host.Set(customAvatar, "menuPopupManager", MenuPopupManager);
            var characterName = Child<TextMeshProUGUI>(root, "Name");
            // The swapper sits on the Name label object and gets that label as characterName.
            var swapper = characterName.gameObject.AddComponent<AvatarSwapper>();
            Host.Set(swapper, "playerAvatar", PlayerAvatar);
            Host.Set(swapper, "characterName", characterName);
            var avatars = Child<ToggleGroup>(root, "Avatars");
            // One toggle per avatar detail, named after it and grouped in Avatars so one is on at
            // a time. Two details with the same name give two objects with that name.
            foreach (AvatarDetail avatar in AvatarDetailPack.AvatarDetails)
            {
                var toggle = Child<Toggle>(avatars.gameObject, avatar.Name);
                toggle.group = avatars;
                Host.Set(toggle.gameObject.AddComponent<AvatarSwapperToggle>(), "playerAvatar", PlayerAvatar);
            }
            // The row and item prefabs are built once and shared by all four body part generators.
            var row = Host.Prefab("BodyPartRow", item =>
            {
                var collection = item.AddComponent<BodyPartCollection>();
                Host.Set(collection, "Label", Child<TextMeshProUGUI>(item, "Label"));
                Host.Set(collection, "ToggleGroup", Child<ToggleGroup>(item, "Items"));
                Host.Set(collection, "ClearItemToggle", Child<Toggle>(item, "Clear"));
            }).GetComponent<BodyPartCollection>();
            var option = Host.Prefab("BodyPartItem", item =>
            {
                var toggle = item.AddComponent<BodyPartItemToggle>();
                Host.Set(toggle, "Toggle", item.AddComponent<Toggle>());
                Host.Set(toggle, "Image", Child<Image>(item, "Image"));
            }).GetComponent<BodyPartItemToggle>();
            foreach (BodyPartGroups group in new[] { BodyPartGroups.Head, BodyPartGroups.BodyTop, BodyPartGroups.BodyBottom, BodyPartGroups.Accessory })
            {
                // Each generator is a child named after its group, such as Head, and uses itself
                // as the content parent.
                var generator = Child<BodyPartCollectionGenerator>(root, group.ToString());
                Host.Set(generator, "bodyPartGroup", group);
                Host.Set(generator, "playerAvatar", PlayerAvatar);
                Host.Set(generator, "bodyPartCollectionPrefab", row);
                Host.Set(generator, "bodyPartItemTogglePrefab", option);
                Host.Set(generator, "contentParent", generator.gameObject);
            }
            foreach (string direction in new[] { "Front", "Left", "Back", "Right" })
            {
                // Each rotate button is named after its direction and gets a Label child showing
                // that name. The label is the only text under the button, so
                // GetComponentInChildren finds it.
                var rotate = Child<AvatarRotatorButtonEvent>(root, direction);
                Host.Set(rotate, "direction", Child<TextMeshProUGUI>(rotate.gameObject, "Label"));
                rotate.GetComponentInChildren<TextMeshProUGUI>().text = direction;
            }
            // Save calls SaveAvatar on the popup root's CustomAvatar.
            Host.AddPersistentListener(Child<Button>(root, "Save").onClick, customAvatar, "SaveAvatar");
        }

        /// <summary>The owned-land list: its rows, count and search, and the teleport, builder and
        /// advanced editor buttons.</summary>
        private void BuildLandList(GameObject root)
        {
            root.AddComponent<Popup>();
            var list = root.AddComponent<LandList>();
            var generator = root.AddComponent<LandListGenerator>();
            var lands = Child<ToggleGroup>(root, "Lands");
            // The three button children are named after the LandList fields they fill.
            foreach (string button in new[] { "teleport", "builder", "torneZa" }) Host.Set(list, button, Child<Button>(root, button));
            Host.Set(list, "blocks", Blocks);
            Host.Set(list, "gameSceneManager", GameSceneManager);
            Host.Set(list, "torneZaData", TorneZaData);
            Host.Set(list, "menuPopupManager", MenuPopupManager);
            Host.Set(list, "teleportManager", TeleportManager);
            Host.Set(list, "setting", SettingApi);
            Host.Set(generator, "blocks", Blocks);
            // Lands is both the parent of the land rows and their ToggleGroup, while Count and
            // Search are direct children of the popup.
            Host.Set(generator, "contentParent", lands.transform);
            Host.Set(generator, "landToggleGroup", lands);
            Host.Set(generator, "blockCountLabel", Child<TextMeshProUGUI>(root, "Count"));
            Host.Set(generator, "searchInput", Child<TMP_InputField>(root, "Search"));
            Host.Set(generator, "landListItemPrefab", Host.Prefab("LandItem", item =>
            {
                var land = item.AddComponent<LandListItem>();
                item.AddComponent<LandSelectEvent>();
                // Label children are named after the fields they fill, as in the map's land rows,
                // but without the fill percent label.
                foreach (string label in new[] { "blockLabel", "zoneLabel", "nftAddressLabel" }) Host.Set(land, label, Child<TextMeshProUGUI>(item, label));
                Host.Set(land, "icon", Child<Image>(item, "Icon"));
            }).GetComponent<LandListItem>());
        }
    }
}
