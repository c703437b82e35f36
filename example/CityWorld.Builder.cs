/*
 * Builds the city's build mode at runtime. BuildBuilder creates the play and build roots. It then
 * fills the build root with the builder camera, the gizmo objects and toggles, the transform
 * panel, the model parents, the library prefabs and the model panel. Each component is wired to
 * the city's shared data and services through Host.Set, and the roots go to a SceneManagement
 * object at the end. Most objects come from Child, so each is a fresh RectTransform object under
 * its named parent. It reads the message box from UiCanvas, so the city UI has to exist before
 * this runs.
 */
using Builder;
using Builder.CompleteModel;
using Builder.Gizmo;
using City;
using Core;
using Ricimi;
using RTG;
using StandIn;
using TMPro;
using Ui;
using Ui.LandView;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// GangnamCity's builder, as the scene holds it: the gizmo plugin, the play and build roots, the
    /// builder camera, the gizmo handles and panels, the library, the own-model panel, the message
    /// box and the land list that the build menu opens.
    /// </summary>
    public sealed partial class CityWorld
    {
        public BuilderData BuilderData;
        public FileUploadDownload FileUploadDownload;
        public Transform Hud;
        public SceneManagement SceneManagement;
        public GameObject PlayMode;
        public GameObject BuildMode;
        public BuilderUI BuilderUI;
        public GizmoManager GizmoManager;
        public CameraMovement BuilderCamera;
        public Tabs LibraryTabs;
        public GizmoSelection GizmoSelection;
        public GizmoTransform GizmoTransform;
        public Button ResetButton;
        public GameObject MoveHandle;
        public GameObject HeightHandle;
        public GameObject TurnHandle;
        public GameObject ScaleHandle;
        public Transform BuiltModels;
        public Transform UploadedModels;
        public ModelPanel ModelPanel;
        public FilePickAndLoad FilePickAndLoad;
        public FileUploader FileUploader;
        public MessageBox MessageBox;

        private void BuildBuilder()
        {
            // The ??= keeps an asset already assigned and creates one only when the field is null.
            // The same instance then goes to the gizmo manager, the file uploader, the builder UI
            // and scene management below.
            BuilderData ??= Host.CreateAsset<BuilderData>(("blocks", Blocks));
            FileUploadDownload ??= Host.CreateAsset<FileUploadDownload>();
            // One spinner prefab, with its percent label on a Percent child, is shared by the file
            // uploader and the builder UI.
            Popup spinnerPrefab = Host.Prefab("SpinnerProgress", root =>
            {
                root.AddComponent<Popup>();
                Host.Set(root.AddComponent<SpinnerProgress>(), "percentText", Child<TextMeshProUGUI>(root.transform, "Percent"));
            }).GetComponent<Popup>();
            // The gizmo engine's object is made with its four components and is kept in no field.
            new GameObject("RTGApp", typeof(RTGApp), typeof(RTGizmosEngine), typeof(RTFocusCamera), typeof(RTSceneGrid));
            // Hud has its own Canvas and no parent, so it sits at the scene root.
            Hud = new GameObject("Hud", typeof(RectTransform), typeof(Canvas)).transform;
            // This needs UiCanvas and its message box, which BuildCityUi creates, so that method
            // has to run first.
            MessageBox = UiCanvas.GetComponentInChildren<MessageBox>();
            PlayMode = new GameObject("PlayMode");
            BuildMode = new GameObject("BuildMode");
            // BuildMode is deactivated before any child is added, so everything built under it
            // stays inactive in the hierarchy. Unity defers those components' Awake until build
            // mode is switched on, and by then every Host.Set below has run.
            BuildMode.SetActive(false);

            BuilderCamera = Child<CameraMovement>(BuildMode.transform, "BuilderCamera");
            BuilderCamera.CameraBound = Child<BoxCollider>(BuildMode.transform, "CameraBound");
            // The bound box is a trigger, so it takes part in no collisions.
            BuilderCamera.CameraBound.isTrigger = true;
            // This camera, not the main camera, is handed to both the gizmo placement and the
            // gizmo manager.
            Camera camera = BuilderCamera.gameObject.AddComponent<Camera>();

            GizmoManager = Child<GizmoManager>(BuildMode.transform, "GizmoManager");
            Host.Set(GizmoManager, "builderData", BuilderData);
            GizmoPlacement placement = Child<GizmoPlacement>(GizmoManager.transform, "Gizmo");
            placement.GizmoCamera = camera;
            // XZAxis only switches Z on, on top of its defaults. YAxis switches X off and Y on.
            MovementGizmo move = Child<MovementGizmo>(placement.transform, "XZAxis");
            move.ZAxis = true;
            MovementGizmo height = Child<MovementGizmo>(placement.transform, "YAxis");
            height.XAxis = false;
            height.YAxis = true;
            RotationGizmo turn = Child<RotationGizmo>(placement.transform, "YRing");
            // MouseHover goes on the ring and the scale handle only, not on the two move handles.
            turn.gameObject.AddComponent<MouseHover>();
            turn.XAxis = false;
            turn.YAxis = true;
            ScaleGizmo scale = Child<ScaleGizmo>(placement.transform, "XScale");
            scale.gameObject.AddComponent<MouseHover>();
            (MoveHandle, HeightHandle, TurnHandle, ScaleHandle) = (move.gameObject, height.gameObject, turn.gameObject, scale.gameObject);
            // One GizmoPlacement serves as the movement, rotation and scale gizmo at once; only
            // the handles under it differ.
            GizmoManager.MovementGizmo = GizmoManager.RotationGizmo = GizmoManager.ScaleGizmo = placement;
            GizmoManager.XZAxis = move;
            GizmoManager.BuilderCamera = camera;
            GizmoManager.BuilderCameraMovment = BuilderCamera;

            GizmoSelection = Child<GizmoSelection>(BuildMode.transform, "GizmoSelection");
            // All four mode toggles share one ToggleGroup, so turning one on turns the others off.
            // Move starts on, which makes movement the first mode.
            ToggleGroup gizmoGroup = GizmoSelection.gameObject.AddComponent<ToggleGroup>();
            GizmoSelection.HandGizmoToggle = Toggle(GizmoSelection.transform, "Hand", gizmoGroup);
            GizmoSelection.MovementGizmoToggle = Toggle(GizmoSelection.transform, "Move", gizmoGroup);
            GizmoSelection.RotationGizmoToggle = Toggle(GizmoSelection.transform, "Rotate", gizmoGroup);
            GizmoSelection.ScaleGizmoToggle = Toggle(GizmoSelection.transform, "Scale", gizmoGroup);
            GizmoSelection.MovementGizmoToggle.isOn = true;
            // The middle button's action, as the build map's player input calls it.
            var middle = new InputAction("HandGizmo");
            // The same handler is subscribed to both started and canceled, so it runs on the press
            // and again on the release.
            middle.started += GizmoSelection.HandWithMouseMiddle;
            middle.canceled += GizmoSelection.HandWithMouseMiddle;
            middle.Enable();
            GizmoManager.GizmoSelection = GizmoSelection;

            GizmoTransform = Child<GizmoTransform>(BuildMode.transform, "GizmoTransform");
            Transform panel = GizmoTransform.transform;
            (GizmoTransform.XPosition, GizmoTransform.YPosition, GizmoTransform.ZPosition) = (Child<TMP_InputField>(panel, "XPosition"), Child<TMP_InputField>(panel, "YPosition"), Child<TMP_InputField>(panel, "ZPosition"));
            (GizmoTransform.XRotation, GizmoTransform.YRotation, GizmoTransform.ZRotation) = (Child<TMP_InputField>(panel, "XRotation"), Child<TMP_InputField>(panel, "YRotation"), Child<TMP_InputField>(panel, "ZRotation"));
            (GizmoTransform.XScale, GizmoTransform.YScale, GizmoTransform.ZScale) = (Child<TMP_InputField>(panel, "XScale"), Child<TMP_InputField>(panel, "YScale"), Child<TMP_InputField>(panel, "ZScale"));
            ResetButton = Child<Button>(panel, "Reset");
            // The Reset click is stored as a persistent listener naming ResetTargetTransform.
            // Using nameof keeps that name in step with the method at compile time.
            Host.AddPersistentListener(ResetButton.onClick, GizmoManager, nameof(GizmoManager.ResetTargetTransform));
            GizmoManager.GizmoTransform = GizmoTransform;

            // Constructions holds built blocks and Models holds uploaded models. Both sit under
            // BuildMode, so they are inactive with it, and both are passed below to the file
            // picker and the builder UI as parents.
            BuiltModels = new GameObject("Constructions").transform;
            BuiltModels.SetParent(BuildMode.transform);
            UploadedModels = new GameObject("Models").transform;
            UploadedModels.SetParent(BuildMode.transform);
            BuilderUI = Child<BuilderUI>(BuildMode.transform, "BuilderUI");
            // The library's bottom panel sits under BuilderUI next to Tabs and is passed to the
            // builder UI as botPanel.
            var libraryPanel = new GameObject("BotPanel");
            libraryPanel.transform.SetParent(BuilderUI.transform);
            LibraryTabs = Child<Tabs>(BuilderUI.transform, "Tabs");
            LibraryTabs.Group = LibraryTabs.gameObject.AddComponent<ToggleGroup>();
            LibraryTabs.TabPerfab = Host.Prefab("Tab", root =>
            {
                Tab tab = root.AddComponent<Tab>();
                tab.Toggle = root.AddComponent<Toggle>();
                tab.Label = Child<TextMeshProUGUI>(root.transform, "Label");
            }).GetComponent<Tab>();
            ViewBoxItem itemPrefab = Host.Prefab("ViewBoxItem", root =>
            {
                ViewBoxItem item = root.AddComponent<ViewBoxItem>();
                item.ItemToggle = root.GetComponent<Toggle>();
                item.Icon = Child<Image>(root.transform, "Icon");
                item.Lock = Child<Image>(root.transform, "Lock");
            }).GetComponent<ViewBoxItem>();
            // The view box prefab points at the item prefab above and uses its own root as the
            // parent for items.
            ViewBox viewBoxPrefab = Host.Prefab("ViewBox", root =>
            {
                ViewBox box = root.AddComponent<ViewBox>();
                box.ItemPrefab = itemPrefab;
                box.ToggleGroup = root.GetComponent<ToggleGroup>();
                box.ViewBoxItemParent = root;
            }).GetComponent<ViewBox>();

            ModelPanel = Child<ModelPanel>(BuildMode.transform, "ModelPanel");
            Host.Set(ModelPanel, "settings", SettingApi);
            FilePickAndLoad = Child<FilePickAndLoad>(ModelPanel.transform, "PickFile");
            // The picker gets Models as the parent for loaded models and Constructions as the
            // block being edited.
            Host.Set(FilePickAndLoad, "modelParent", UploadedModels.gameObject);
            Host.Set(FilePickAndLoad, "currentEditingBlock", BuiltModels.gameObject);
            Host.Set(FilePickAndLoad, "browserFileUploadDownload", FileUploadDownload);
            // The uploader works through the picker and shows the shared spinner under the model
            // panel.
            FileUploader = Child<FileUploader>(ModelPanel.transform, "UploadFile");
            Host.Set(FileUploader, "userAssetApi", UserAssetApi);
            Host.Set(FileUploader, "builderData", BuilderData);
            Host.Set(FileUploader, "filePickAndLoad", FilePickAndLoad);
            Host.Set(FileUploader, "setting", SettingApi);
            Host.Set(FileUploader, "spinnerPopup", spinnerPrefab);
            Host.Set(FileUploader, "popupParent", ModelPanel.transform);

            Host.Set(BuilderUI, "gameApi", GameApi);
            Host.Set(BuilderUI, "builderApi", BuilderApi);
            Host.Set(BuilderUI, "builderData", BuilderData);
            Host.Set(BuilderUI, "constructions", Constructions);
            Host.Set(BuilderUI, "constructionParent", BuiltModels);
            Host.Set(BuilderUI, "modelsParent", UploadedModels);
            Host.Set(BuilderUI, "setting", SettingApi);
            // The same SettingApi goes in under both setting and settingApi.
            Host.Set(BuilderUI, "settingApi", SettingApi);
            Host.Set(BuilderUI, "userAssetApi", UserAssetApi);
            Host.Set(BuilderUI, "gLTFastDeferAgent", DeferAgent);
            Host.Set(BuilderUI, "botPanel", libraryPanel);
            Host.Set(BuilderUI, "tabs", LibraryTabs);
            Host.Set(BuilderUI, "viewBoxPrefab", viewBoxPrefab);
            Host.Set(BuilderUI, "spinnerPopup", spinnerPrefab);
            Host.Set(BuilderUI, "filePickAndLoad", FilePickAndLoad);
            Host.Set(BuilderUI, "builderModels", BuilderModelPacks.Packs);
            Host.Set(BuilderUI, "delete", new InputAction("Delete"));
            Host.Set(BuilderUI, "duplicate", new InputAction("Duplicate"));

            // SceneManagement sits at the scene root, outside BuildMode, so it stays active while
            // build mode is off. It holds both roots plus the builder UI and gizmo manager.
            SceneManagement = new GameObject("SceneManagement").AddComponent<SceneManagement>();
            Host.Set(SceneManagement, "teleportManager", TeleportManager);
            Host.Set(SceneManagement, "gameSceneManager", GameSceneManager);
            Host.Set(SceneManagement, "builderData", BuilderData);
            Host.Set(SceneManagement, "ultraverseSignalRClient", SignalRClient);
            SceneManagement.BuildMode = BuildMode;
            SceneManagement.PlayMode = PlayMode;
            SceneManagement.BuilderUI = BuilderUI;
            SceneManagement.GizmoManager = GizmoManager;
        }

        /// <summary>
        /// Makes a Toggle child with the given name and puts it in group, so the group allows one
        /// of its toggles on at a time.
        /// </summary>
        private static Toggle Toggle(Transform parent, string name, ToggleGroup group)
        {
            Toggle toggle = Child<Toggle>(parent, name);
            toggle.group = group;
            return toggle;
        }
    }
}
