/*
 * Creates the whole host side in code. CreateAssets makes every asset and API against one server
 * root and returns a CityWorld holding them. BuildScenes then registers a builder per scene name
 * and starts Startup, and the builders read the world's fields, so CreateAssets must come first.
 * Zones come from block groups: CreateAssets makes one ZoneDetail per zone id, and BuildScenes
 * registers one Zone scene per ZoneDetail, each built from that zone's blocks. Objects made by the
 * Startup builder are kept on public fields, replaced each time that scene builds.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Api;
using Belvevik.DTO;
using Build;
using Builder;
using City.Block;
using City.Construction;
using City.Zone;
using Core;
using CustomAvatar;
using Main;
using Ricimi;
using SignalR;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utilities = Core.Utilities;
using Vector3 = UnityEngine.Vector3;

namespace Example
{
    /// <summary>
    /// The host's part, as the engine's editor would hold it: the assets, the start-up scene and
    /// the scenes the program loads by name, made in code. The example and the tests both use it.
    /// </summary>
    public sealed partial class CityWorld
    {
        /// <summary>
        /// Created once by CreateAssets and shared by every scene the world builds.
        /// </summary>
        public BuildSettings BuildSettings;
        public BelvevikToken Token;
        public GameApi GameApi;
        public BuilderApi BuilderApi;
        public ProfileApi ProfileApi;
        public SettingApi SettingApi;
        public UserAssetApi UserAssetApi;
        public WalletApi WalletApi;
        public Blocks Blocks;
        public GameSceneManager GameSceneManager;
        public ZoneDetailPack ZoneDetailPack;
        public TeleportManager TeleportManager;
        public Constructions Constructions;
        public GLTFastDeferAgent DeferAgent;
        public BuilderModelPacks BuilderModelPacks;
        public ConstructionsLoader ConstructionsLoader;
        public AvatarDetailPack AvatarDetailPack;
        public PlayerAvatar PlayerAvatar;
        public DispatcherManager DispatcherManager;
        public UltraverseSignalRClient SignalRClient;
        public SpinnerManager SpinnerManager;

        /// <summary>
        /// Set by BuildStartup on each build of Startup.
        /// </summary>
        public Button LoginButton;
        public Login Login;
        public Progress Progress;
        public Slider Slider;
        public TextMeshProUGUI Detail;

        /// <summary>The blocks of src/Data/Blocks.json, the same file the server stand-in reads.</summary>
        public static string BlocksJson => File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Data", "Blocks.json"));

        /// <summary>Creates the assets, pointing the build settings at the server stand-in's root URL.</summary>
        public static CityWorld CreateAssets(string serverRoot)
        {
            var world = new CityWorld();
            // Every URL hangs off one root: a root R gives R/api for the APIs and R/hub for
            // multiplayer.
            world.BuildSettings = Host.CreateAsset<BuildSettings>(("baseUrl", serverRoot), ("apiUrl", serverRoot + "/api"), ("multiplayerUrl", serverRoot + "/hub"));
            world.Token = Host.CreateAsset<BelvevikToken>();
            // Each API shares the build settings and gets its own route; Api adds the token only
            // where the type has a field for it.
            world.GameApi = Api<GameApi>(world, "Game");
            world.BuilderApi = Api<BuilderApi>(world, "Builder");
            world.ProfileApi = Api<ProfileApi>(world, "Profile");
            world.SettingApi = Api<SettingApi>(world, "Setting");
            world.UserAssetApi = Api<UserAssetApi>(world, "UserAsset");
            world.WalletApi = Api<WalletApi>(world, "Wallet");
            // BlocksJson reads the file from disk each time it is accessed.
            world.Blocks = Host.CreateAsset<Blocks>(("gameApi", world.GameApi), ("builderApi", world.BuilderApi), ("blocksJson", new TextAsset(BlocksJson)));
            world.GameSceneManager = Host.CreateAsset<GameSceneManager>();
            // One ZoneDetail per distinct zone of the blocks' groups, in ascending order: groups
            // that map to zones 2, 1, 2 give zones 1 and 2, each spawning at SpawnOf of its id and
            // turned 90 degrees about y.
            world.ZoneDetailPack = Host.CreateAsset<ZoneDetailPack>(("ZoneDetails", world.Blocks.BlocksDto.Values.Select(b => b.Group.GroupIdToZoneId()).Distinct().OrderBy(z => z)
                .Select(z => Host.CreateAsset<ZoneDetail>(("Id", z), ("SpawnPosition", SpawnOf(z)), ("SpawnRotation", new Vector3(0f, 90f, 0f)))).ToArray()));
            world.TeleportManager = Host.CreateAsset<TeleportManager>(("gameSceneManager", world.GameSceneManager), ("zoneDetailPack", world.ZoneDetailPack), ("blocks", world.Blocks));
            world.Constructions = Host.CreateAsset<Constructions>(("buildSettings", world.BuildSettings), ("gameApi", world.GameApi), ("gameSceneManager", world.GameSceneManager));
            world.DeferAgent = Host.CreateAsset<GLTFastDeferAgent>();
            // The placeholder's cube stays centred on the pivot, unlike the cubes made by the Cube
            // helper for the street and sign models.
            GameObject placeholder = Host.Prefab("Placeholder", root => GameObject.CreatePrimitive(PrimitiveType.Cube).transform.SetParent(root.transform, false));
            // Three packs: basic with the placeholder box, street with a kiosk and a bench, and
            // signs with one sign.
            world.BuilderModelPacks = Host.CreateAsset<BuilderModelPacks>(("Packs", new[]
            {
                Host.CreateAsset<BuilderModelPack>(("PackageId", "basic"), ("PackageName", "Basic"), ("Models", new[] { Model("box", "Box", placeholder) })),
                Host.CreateAsset<BuilderModelPack>(("PackageId", "street"), ("PackageName", "Street"), ("Models", new[] { Model("kiosk", "Kiosk", Host.Prefab("Kiosk", root => Cube(root, new Vector3(2f, 3f, 2f)))), Model("bench", "Bench", Host.Prefab("Bench", root => Cube(root, new Vector3(2f, 1f, 1f)))) })),
                Host.CreateAsset<BuilderModelPack>(("PackageId", "signs"), ("PackageName", "Signs"), ("Models", new[] { Model("sign", "sign", Host.Prefab("Sign", root => Cube(root, Vector3.one))) }))
            }));
            world.ConstructionsLoader = Host.CreateAsset<ConstructionsLoader>(("loadObjectPerFrameCount", 5), ("gLTFastDeferAgent", world.DeferAgent), ("builderModelPacks", world.BuilderModelPacks),
                ("gameSceneManager", world.GameSceneManager), ("blocks", world.Blocks), ("scaleDivider", Vector3.one));
            // One placeholder avatar with an empty prefab and no body parts in any of its four
            // groups.
            var avatar = new AvatarDetail();
            Host.Set(avatar, "Name", "Placeholder");
            Host.Set(avatar, "Model", Host.Prefab("Avatar"));
            foreach (string group in new[] { "Head", "BodyTop", "BodyBottom", "Accessory" }) Host.Set(avatar, group, new BodyPart[0]);
            world.AvatarDetailPack = Host.CreateAsset<AvatarDetailPack>(("AvatarDetails", new List<AvatarDetail> { avatar }));
            world.PlayerAvatar = Host.CreateAsset<PlayerAvatar>(("avatarDetailPack", world.AvatarDetailPack), ("profileApi", world.ProfileApi));
            world.DispatcherManager = Host.CreateAsset<DispatcherManager>();
            // The SignalR client shares the build settings and the token with the APIs.
            world.SignalRClient = Host.CreateAsset<UltraverseSignalRClient>(("dispatcherManager", world.DispatcherManager), ("buildSettings", world.BuildSettings),
                ("ultraverseToken", world.Token), ("gameSceneManager", world.GameSceneManager));
            world.SpinnerManager = Host.CreateAsset<SpinnerManager>(("spinner", Host.Prefab("Spinner", root => root.AddComponent<Popup>()).GetComponent<Popup>()));
            // Map assets are created last, after every field above has been set.
            world.CreateMapAssets();
            return world;
        }

        private static T Api<T>(CityWorld world, string route) where T : ApiBase
        {
            T api = Host.CreateAsset<T>(("buildSettings", world.BuildSettings), ("currentApiUrl", route));
            // Reflection looks on T for a non-public instance field named belvevikToken; the
            // world's token is written only when that field is found.
            if (typeof(T).GetField("belvevikToken", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic) != null) Host.Set(api, "belvevikToken", world.Token);
            return api;
        }

        private static BuilderModel Model(string id, string name, GameObject model)
        {
            var builderModel = new BuilderModel();
            builderModel.FillData(id, name, model, false);
            return builderModel;
        }

        /// <summary>A model's cube of that size, standing on the model's pivot.</summary>
        private static void Cube(GameObject root, Vector3 size)
        {
            // Lifted by half its height so the base sits on the pivot: the kiosk, 3 high, has its
            // centre at y 1.5 and spans 0 to 3.
            Transform cube = GameObject.CreatePrimitive(PrimitiveType.Cube).transform;
            cube.SetParent(root.transform, false);
            cube.localPosition = new Vector3(0f, size.y / 2f, 0f);
            cube.localScale = size;
        }

        /// <summary>Where a zone's players appear: beside its first block.</summary>
        public static Vector3 SpawnOf(int zoneId) => new Vector3(zoneId == 1 ? -20f : 180f, 0f, 0f);

        /// <summary>Builds the start-up scene (a Canvas, Startup with its Login and Progress) and
        /// registers the scenes the program loads: GangnamCity, one Zone per zone and TorneZa.</summary>
        public void BuildScenes()
        {
            // Registering builds nothing; Startup is started last, once every scene name, TorneZa
            // included, is known.
            Host.RegisterScene("Startup", BuildStartup);
            Host.RegisterScene("GangnamCity", BuildCity);
            // Each lambda captures its own zone, because foreach gives a fresh variable on each
            // pass, so Zone1 builds zone 1's blocks.
            foreach (ZoneDetail zone in ZoneDetailPack.ZoneDetails) Host.RegisterScene("Zone" + zone.Id, () => BuildZone(zone.Id));
            RegisterTorneZa();
            Host.StartScene("Startup");
        }

        private void BuildStartup()
        {
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            var startup = new GameObject("Startup").AddComponent<Startup>();
            startup.transform.SetParent(canvas.transform);
            // Login and Progress start inactive under the canvas; Startup gets both of them and
            // the scene manager.
            Login = new GameObject("Login").AddComponent<Login>();
            Login.transform.SetParent(canvas.transform);
            Login.gameObject.SetActive(false);
            LoginButton = new GameObject("LoginButton").AddComponent<Button>();
            LoginButton.transform.SetParent(Login.transform);
            Host.Set(Login, "login", LoginButton);
            Host.Set(Login, "spinner", SpinnerManager);
            Host.Set(Login, "gameSceneManager", GameSceneManager);
            Host.Set(Login, "belvevikToken", Token);
            Progress = new GameObject("Progress").AddComponent<Progress>();
            Progress.transform.SetParent(canvas.transform);
            Progress.gameObject.SetActive(false);
            Slider = new GameObject("Slider").AddComponent<Slider>();
            Slider.transform.SetParent(Progress.transform);
            // Slider runs from 0 to 100.
            Slider.minValue = 0f;
            Slider.maxValue = 100f;
            Detail = new GameObject("Detail").AddComponent<TextMeshProUGUI>();
            Detail.transform.SetParent(Progress.transform);
            // Progress gets the shared client, teleport manager, blocks, avatar, wallet and
            // setting APIs and constructions.
            Host.Set(Progress, "ultraverseSignalRClient", SignalRClient);
            Host.Set(Progress, "gameSceneManager", GameSceneManager);
            Host.Set(Progress, "teleportManager", TeleportManager);
            Host.Set(Progress, "slider", Slider);
            Host.Set(Progress, "detail", Detail);
            Host.Set(Progress, "blocks", Blocks);
            Host.Set(Progress, "playerAvatar", PlayerAvatar);
            Host.Set(Progress, "walletApi", WalletApi);
            Host.Set(Progress, "settingApi", SettingApi);
            Host.Set(Progress, "constructions", Constructions);
            Host.Set(startup, "login", Login);
            Host.Set(startup, "progress", Progress);
            Host.Set(startup, "gameSceneManager", GameSceneManager);
        }

        private void BuildCity()
        {
            // 400 by 400, centred at x 100, with its top at y 0: it spans x -100 to 300, which
            // covers both spawn x values, -20 and 180.
            var ground = GameObject.CreatePrimitive(PrimitiveType.Cube);
            ground.name = "Ground";
            ground.transform.position = new Vector3(100f, -0.5f, 0f);
            ground.transform.localScale = new Vector3(400f, 1f, 400f);
            // Tagged Player and registered with the teleport manager; the builders below all
            // receive this same player.
            var player = new GameObject("Player") { tag = "Player" };
            player.AddComponent<TeleportRegisterer>();
            Host.Set(player.GetComponent<TeleportRegisterer>(), "teleportManager", TeleportManager);
            BuildPlayer(player);
            BuildMultiplayer(player);
            BuildCityUi();
            BuildMenus(player);
            BuildBuilder();
        }

        private void BuildZone(int zoneId)
        {
            // The generator gets a BlockDetail for each block whose group maps to this zone; when
            // there are none it gets an empty array.
            var generator = new GameObject("ZoneBlockGenerator").AddComponent<ZoneBlockGenerator>();
            var details = new List<BlockDetail>();
            foreach (BlockDto block in Blocks.BlocksDto.Values.Where(b => b.Group.GroupIdToZoneId() == zoneId)) details.Add(BuildBlock(block));
            Host.Set(generator, "blocksDetail", details.ToArray());
            Host.Set(generator, "blocks", Blocks);
        }

        private BlockDetail BuildBlock(BlockDto block)
        {
            var detail = new GameObject(block.Title).AddComponent<BlockDetail>();
            // Block data is right-handed, as the advanced editor reads it: z is negated.
            detail.transform.position = Vector3.Scale(Utilities.ToUnityVector3(block.Position), new Vector3(1f, 1f, -1f));
            // The rotation is read in radians and turned into degrees before the handedness
            // change.
            detail.transform.rotation = Utilities.RightHandToLeftHand(Utilities.ToUnityVector3(block.Rotation) * Mathf.Rad2Deg);
            var teleport = new GameObject("TeleportPosition").transform;
            teleport.SetParent(detail.transform, false);
            // 18 back from the block centre: outside the 30-wide builder boxes (half width 15) but
            // inside the 38-wide load box (half width 19).
            teleport.localPosition = new Vector3(0f, 0f, -18f);
            // The two builder boxes are identical solid colliders spanning y 0 to 20; only the
            // load box is a trigger, 4 wider on each side, and it carries the ColliderEvents the
            // viewer receives.
            BoxCollider builder = Box(detail.transform, "BuilderCollider", new Vector3(0f, 10f, 0f), new Vector3(30f, 20f, 30f), false);
            BoxCollider restriction = Box(detail.transform, "BuilderColliderRestriction", new Vector3(0f, 10f, 0f), new Vector3(30f, 20f, 30f), false);
            BoxCollider load = Box(detail.transform, "LoadCollider", new Vector3(0f, 10f, 0f), new Vector3(38f, 20f, 38f), true);
            var events = load.gameObject.AddComponent<ColliderEvents>();
            var viewer = new GameObject("ConstructionViewer").AddComponent<ConstructionViewer>();
            viewer.transform.SetParent(detail.transform, false);
            // Starts inactive and is handed to the viewer as desktopAssetOnly.
            var desktopAsset = new GameObject("DesktopAssetOnly");
            desktopAsset.transform.SetParent(detail.transform, false);
            desktopAsset.SetActive(false);
            Host.Set(viewer, "blockDetail", detail);
            Host.Set(viewer, "constructions", Constructions);
            Host.Set(viewer, "loadingCollider", events);
            Host.Set(viewer, "constructionsLoader", ConstructionsLoader);
            Host.Set(viewer, "gameApi", GameApi);
            Host.Set(viewer, "setting", SettingApi);
            Host.Set(viewer, "desktopAssetOnly", desktopAsset);
            // The detail gets every child it needs by field name, so it must be built after them.
            Host.Set(detail, "blocks", Blocks);
            Host.Set(detail, "TeleportPosition", teleport);
            Host.Set(detail, "BuilderCollider", builder);
            Host.Set(detail, "BuilderColliderRestriction", restriction);
            Host.Set(detail, "LoadCollider", load);
            Host.Set(detail, "ConstructionViewer", viewer);
            return detail;
        }

        private static BoxCollider Box(Transform parent, string name, Vector3 center, Vector3 size, bool trigger)
        {
            // The child sits at the parent's origin, so centre alone places the box; trigger
            // chooses between a solid collider and a sensing one.
            var box = new GameObject(name).AddComponent<BoxCollider>();
            box.transform.SetParent(parent, false);
            box.center = center;
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }
    }
}
