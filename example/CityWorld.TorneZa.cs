/*
 * Builds the advanced editor out of code. RegisterTorneZa creates the shared assets (data, model
 * packs, one ground per block group, click events, bool and float variables) and the UI prefabs,
 * then registers BuildTorneZa as the builder of the "TorneZa" scene. On each build, BuildTorneZa
 * makes the camera, the canvas, the buttons and one manager object with its components, and wires
 * each of them by field name to those same asset instances. Components that receive the same event
 * or variable asset are linked through it, not through direct references. RegisterTorneZa needs
 * Blocks to be set, because the ground groups are read from it.
 */
using System.Linq;
using Core;
using Michsky.MUIP;
using RTG;
using Ricimi;
using ScriptableObjects;
using StandIn;
using TMPro;
using TorneZa;
using TorneZa.Advanced;
using TorneZa.CameraSystem;
using TorneZa.Data;
using TorneZa.ObjectSelection;
using TorneZa.Objects;
using TorneZa.UI;
using TorneZa.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ContextMenu = TorneZa.UI.ContextMenu;
using Vector3 = UnityEngine.Vector3;

namespace Example
{
    /// <summary>
    /// The advanced editor (TorneZa): its assets, the event and variable assets its objects share,
    /// and its scene: the editor's managers, the ground per block group, the camera and the UI.
    /// </summary>
    public sealed partial class CityWorld
    {
        /// <summary>The TorneZa scene's objects the player uses, set each time the scene loads.</summary>
        public sealed class TorneZaScene
        {
            public Camera Camera;
            /// <summary>
            /// Transforms made by the scene builder: parents for grounds, new models and loaded
            /// models, holders for pack and preview buttons, and the canvas itself as Menus.
            /// </summary>
            public Transform Grounds, NewModels, LoadedModels, PackButtons, Previews, PreviewPanel, Menus;
            /// <summary>
            /// Save raises saveClicked through a persistent listener, Cancel and Confirm start
            /// inactive, and UploadPanel is the Button of the upload panel's pack button.
            /// </summary>
            public Button Save, Exit, Cancel, Confirm, CollisionSwitch, UploadPanel, FileLoad, Upload;
            public CanvasGroup SideBar;
            public NotificationManager Notification;
            public FileLoader FileLoader;
        }

        /// <summary>
        /// Replaced by a new TorneZaScene on each BuildTorneZa, and assigned only after all the
        /// wiring, so it does not point at a scene that is still being wired.
        /// </summary>
        public TorneZaScene Editor;
        public ObjectsInScene ObjectsInScene;
        public BuildableObjectReferences BuildableObjectReferences;
        /// <summary>
        /// Created anew on each RegisterTorneZa and handed to every component that takes it, so all
        /// of those components read and write one instance.
        /// </summary>
        public BoolVariable IsBuilding, IsCollisionEnabled, IsAdvancedModeActive, IsPlacingExistingObject;
        public FloatVariable UploadProgress;
        private TorneZaBlocks torneZaBlocks;
        private TorneZaAssetDatabase torneZaAssets;
        private FileUploadDownload fileUploadDownload;
        private BuildableObjectEvent placeObject;
        private TorneZaModelEvent modelSelected;
        private AdvanceModeActionTypeEvent advancedAction;
        /// <summary>
        /// Each of these is one ActionEvent instance given to several holders; cancelClicked, for
        /// one, goes to CancelButton, DragAndDrop, SelectObject and UIManager.
        /// </summary>
        private ActionEvent saveClicked, cancelClicked, confirmClicked, deleteClicked, placeAgainClicked;
        private BoolVariable isSnappingEnabled, isObjectSelected, showLoadingPopup;
        private Vector3Variable contextMenuPlace;
        /// <summary>
        /// Prefabs built once in RegisterTorneZa: the context menu goes to SpawnContextMenu, the
        /// other three go to UIManager.
        /// </summary>
        private ModelPackButton packButtonPrefab;
        private ModelPreviewButton previewButtonPrefab;
        private ContextMenu contextMenuPrefab;
        private Popup processingPopupPrefab;

        /// <summary>Creates the editor's assets and registers its scene.</summary>
        private void RegisterTorneZa()
        {
            // Kept when already set, while every other asset here is created anew on each call; it
            // is built from Blocks, so Blocks must be ready first.
            TorneZaData ??= Host.CreateAsset<TorneZaData>(("blocks", Blocks));
            ObjectsInScene = Host.CreateAsset<ObjectsInScene>();
            // Two materials on the Standard shader, told apart only by name; every Piece stores
            // this asset, so it must exist before the packs below are built.
            BuildableObjectReferences = Host.CreateAsset<BuildableObjectReferences>(("validBuildMaterial", new Material(Shader.Find("Standard")) { name = "Valid" }),
                ("invalidBuildMaterial", new Material(Shader.Find("Standard")) { name = "Invalid" }));
            // One ground entry per distinct group value found in the blocks: groups 1, 1 and 2
            // give two entries, one built by GroundGroup(1) and one by GroundGroup(2).
            torneZaBlocks = Host.CreateAsset<TorneZaBlocks>(("BuildProBlockGroups", Blocks.BlocksDto.Values.Select(b => b.Group).Distinct().Select(GroundGroup).ToArray()));
            // Two packs with one model each: a ground box with snap points on its left and right
            // sides, and a wall sign with no snap points.
            torneZaAssets = Host.CreateAsset<TorneZaAssetDatabase>(("packs", new[]
            {
                Pack("basic", "Basic", Piece("box", BuildableObjectSurfacePlacement.Ground, new Vector3(0.55f, 0.5f, 0f), new Vector3(-0.55f, 0.5f, 0f))),
                Pack("signs", "Signs", Piece("sign", BuildableObjectSurfacePlacement.Wall))
            }));
            fileUploadDownload = Host.CreateAsset<FileUploadDownload>();
            // Created before the prefabs below because the context-menu prefab stores
            // deleteClicked, placeAgainClicked and advancedAction.
            placeObject = Host.CreateAsset<BuildableObjectEvent>();
            modelSelected = Host.CreateAsset<TorneZaModelEvent>();
            advancedAction = Host.CreateAsset<AdvanceModeActionTypeEvent>();
            saveClicked = Host.CreateAsset<ActionEvent>();
            cancelClicked = Host.CreateAsset<ActionEvent>();
            confirmClicked = Host.CreateAsset<ActionEvent>();
            deleteClicked = Host.CreateAsset<ActionEvent>();
            placeAgainClicked = Host.CreateAsset<ActionEvent>();
            IsBuilding = Host.CreateAsset<BoolVariable>();
            // Collision and snapping are the only bools given setDefaultValueOnEnable and a
            // default of true; the other bools get neither setting.
            IsCollisionEnabled = Host.CreateAsset<BoolVariable>(("setDefaultValueOnEnable", true), ("defaultValue", true));
            isSnappingEnabled = Host.CreateAsset<BoolVariable>(("setDefaultValueOnEnable", true), ("defaultValue", true));
            IsPlacingExistingObject = Host.CreateAsset<BoolVariable>();
            isObjectSelected = Host.CreateAsset<BoolVariable>();
            IsAdvancedModeActive = Host.CreateAsset<BoolVariable>();
            showLoadingPopup = Host.CreateAsset<BoolVariable>();
            UploadProgress = Host.CreateAsset<FloatVariable>();
            contextMenuPlace = Host.CreateAsset<Vector3Variable>();

            // PackButton is also used for the upload panel in BuildTorneZa, so this prefab and
            // that panel get the same children.
            packButtonPrefab = Host.Prefab("ModelPackButton", root => PackButton(root)).GetComponent<ModelPackButton>();
            previewButtonPrefab = Host.Prefab("ModelPreviewButton", root =>
            {
                // A Button and a child Icon image, each stored on the preview by field name.
                var preview = root.AddComponent<ModelPreviewButton>();
                Host.Set(preview, "button", root.AddComponent<Button>());
                Host.Set(preview, "icon", Ui<Image>("Icon", root.transform));
            }).GetComponent<ModelPreviewButton>();
            contextMenuPrefab = Host.Prefab("ContextMenu", root =>
            {
                // Sized 200 by 150 with a centred pivot; its five buttons are children named after
                // the fields they fill.
                var rect = root.AddComponent<RectTransform>();
                rect.sizeDelta = new Vector2(200f, 150f);
                rect.pivot = new Vector2(0.5f, 0.5f);
                var menu = root.AddComponent<ContextMenu>();
                Host.Set(menu, "rectTransform", rect);
                foreach (string button in new[] { "deleteButton", "placeAgainButton", "advancedMoveButton", "advancedRotateButton", "advancedScaleButton" }) Host.Set(menu, button, Ui<Button>(button, root.transform));
                // The same delete, place-again and advanced-action assets are given to
                // SelectObject in BuildTorneZa, which links the menu to the selection.
                Host.Set(menu, "onDeleteClicked", deleteClicked);
                Host.Set(menu, "onPlaceAgainClicked", placeAgainClicked);
                Host.Set(menu, "onAdvancedAction", advancedAction);
            }).GetComponent<ContextMenu>();
            processingPopupPrefab = Host.Prefab("Processing", root =>
            {
                // A Popup with a SpinnerProgress whose percent text is a child; UIManager receives
                // it as processingPopup.
                root.AddComponent<Popup>();
                Host.Set(root.AddComponent<SpinnerProgress>(), "percentText", Ui<TextMeshProUGUI>("Percent", root.transform));
            }).GetComponent<Popup>();
            // Only the builder is registered here; every build of the scene reuses the assets
            // created above.
            Host.RegisterScene("TorneZa", BuildTorneZa);
        }

        /// <summary>The ground of a block group: its floor, a wall, a steep ramp, the block's bounds
        /// (from just under the floor, size only, no collisions) and the boundary around it.</summary>
        private object GroundGroup(int group)
        {
            // The bounds span y -1 to 20 (centre 9.5, height 21) and 30 by 30 across; the collider
            // is disabled and handed to TorneZaBlockDetail as BuilderCollider.
            GameObject ground = Host.Prefab("Ground" + group, root =>
            {
                BoxCollider bounds = root.AddComponent<BoxCollider>();
                bounds.center = new Vector3(0f, 9.5f, 0f);
                bounds.size = new Vector3(30f, 21f, 30f);
                bounds.enabled = false;
                Host.Set(root.AddComponent<TorneZaBlockDetail>(), "BuilderCollider", bounds);
                // The floor's top is at y 0, so the wall (centre 3, height 6, at z 10) stands from
                // y 0 to 6; the ramp is tilted -60 degrees about x.
                Surface(root.transform, "Floor", BuildableObjectSurfacePlacement.Ground, new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f), 0f);
                Surface(root.transform, "Wall", BuildableObjectSurfacePlacement.Wall, new Vector3(0f, 3f, 10f), new Vector3(10f, 6f, 1f), 0f);
                Surface(root.transform, "Ramp", BuildableObjectSurfacePlacement.Ground, new Vector3(-5f, 0f, 3f), new Vector3(4f, 0.2f, 4f), -60f);
                // Four trigger strips, 5 thick and 10 high, each 17.5 out along one axis: for
                // right the centre is (17.5, 5, 0) and the size 5 by 10 by 40, covering x 15 to 20
                // along the floor's full 40 length.
                foreach (Vector3 side in new[] { Vector3.right, Vector3.left, Vector3.forward, Vector3.back })
                {
                    BoxCollider boundary = Part(root.transform, "Boundary", side * 17.5f + Vector3.up * 5f, side.x != 0f ? new Vector3(5f, 10f, 40f) : new Vector3(40f, 10f, 5f)).AddComponent<BoxCollider>();
                    boundary.isTrigger = true;
                    boundary.gameObject.AddComponent<BoundaryObject>();
                }
            });
            // Held as object and filled by field name; the group id is stored as text, so 3
            // becomes "3", and the prefab is the TorneZaBlockDetail on the ground.
            object entry = new BuildProBlockGroup();
            Host.Set(entry, "GroupIdsCSV", group.ToString());
            Host.Set(entry, "Prefab", ground.GetComponent<TorneZaBlockDetail>());
            return entry;
        }

        /// <summary>
        /// Makes a scaled cube tagged and layered BuildSurface, tilted only about x; the tag and
        /// layer must exist in the project's settings, since NameToLayer returns -1 for an unknown
        /// name.
        /// </summary>
        private static void Surface(Transform parent, string name, BuildableObjectSurfacePlacement type, Vector3 position, Vector3 size, float tilt)
        {
            GameObject surface = GameObject.CreatePrimitive(PrimitiveType.Cube);
            surface.name = name;
            surface.tag = "BuildSurface";
            surface.layer = LayerMask.NameToLayer("BuildSurface");
            // false keeps the given values local to the parent instead of preserving world
            // placement.
            surface.transform.SetParent(parent, false);
            surface.transform.localPosition = position;
            surface.transform.localRotation = Quaternion.Euler(tilt, 0f, 0f);
            surface.transform.localScale = size;
            Host.Set(surface.AddComponent<BuildSurface>(), "surfaceType", type);
        }

        private static GameObject Part(Transform parent, string name, Vector3 position, Vector3 scale)
        {
            // An empty child at a local position and scale, used for snap points and for the
            // ground's boundary strips.
            var part = new GameObject(name);
            part.transform.SetParent(parent, false);
            part.transform.localPosition = position;
            part.transform.localScale = scale;
            return part;
        }

        /// <summary>A model of the library: a unit box standing on its pivot, with snap points at the
        /// given places, on the BuilderModel layer, as the editor's buildable prefabs are.</summary>
        private BuildableObject Piece(string name, BuildableObjectSurfacePlacement placement, params Vector3[] snapPoints)
        {
            return Host.Prefab(name, root =>
            {
                // The kinematic Rigidbody keeps physics from moving the root; the cube is lifted
                // 0.5 so that its base sits on the pivot.
                root.layer = LayerMask.NameToLayer("BuilderModel");
                root.AddComponent<Rigidbody>().isKinematic = true;
                GameObject body = GameObject.CreatePrimitive(PrimitiveType.Cube);
                body.layer = root.layer;
                body.transform.SetParent(root.transform, false);
                body.transform.localPosition = new Vector3(0f, 0.5f, 0f);
                body.AddComponent<TriggerEventListener>();
                // Each snap point is a trigger sphere of radius 0.5 on the model's layer; for the
                // box, x of ±0.55 at y 0.5 puts the points 0.05 beyond the cube's side faces, at
                // half its height.
                foreach (Vector3 point in snapPoints)
                {
                    GameObject snap = Part(root.transform, "SnapPoint", point, Vector3.one);
                    snap.tag = "SnapPoint";
                    snap.layer = root.layer;
                    var sphere = snap.AddComponent<SphereCollider>();
                    sphere.radius = 0.5f;
                    sphere.isTrigger = true;
                    snap.AddComponent<SnapPoint>();
                }
                // Added last because the highlight list takes the body's Renderer; the references
                // asset must already exist.
                var piece = root.AddComponent<BuildableObject>();
                Host.Set(piece, "surfacePlacementType", placement);
                Host.Set(piece, "buildableObjectReferences", BuildableObjectReferences);
                Host.Set(piece, "objectsToHighlightWhenSelected", new Renderer[] { body.GetComponent<Renderer>() });
            }).GetComponent<BuildableObject>();
        }

        /// <summary>
        /// Wraps a single piece as a pack; the model's id and name are both the prefab's name, for
        /// example "box".
        /// </summary>
        private static TorneZaModelPack Pack(string id, string name, BuildableObject piece) =>
            Host.CreateAsset<TorneZaModelPack>(("packageId", id), ("packageName", name), ("models", new[] { new TorneZaModel(piece.name, piece.name, piece.gameObject, piece, false) }));

        private static T Ui<T>(string name, Transform parent) where T : Component
        {
            // Every UI child gets a RectTransform first, then the requested component, which is
            // what gets returned.
            var ui = new GameObject(name, typeof(RectTransform));
            ui.transform.SetParent(parent, false);
            return ui.AddComponent<T>();
        }

        private static ModelPackButton PackButton(GameObject root)
        {
            // Adds a Button plus child images and tooltip text, each stored on the ModelPackButton
            // by field name.
            var pack = root.AddComponent<ModelPackButton>();
            Host.Set(pack, "btn", root.AddComponent<Button>());
            Host.Set(pack, "icons", new[] { Ui<Image>("Icon", root.transform) });
            Host.Set(pack, "tooltipText", Ui<TextMeshProUGUI>("Tooltip", root.transform));
            foreach (string icon in new[] { "activeIcon", "selecedIcon", "inactiveIcon" }) Host.Set(pack, icon, Ui<Image>(icon, root.transform));
            return pack;
        }

        private void BuildTorneZa()
        {
            // Order: input and camera first, then the world parents, the canvas UI, and last the
            // manager's components, whose fields take the objects made before them.
            var scene = new TorneZaScene();
            new GameObject("EventSystem", typeof(EventSystem));
            // The focus camera on the RTG object is pointed at the new main camera.
            var rtg = new GameObject("RTG", typeof(RTGApp), typeof(RTGizmosEngine), typeof(RTFocusCamera), typeof(RTSceneGrid));
            scene.Camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            rtg.GetComponent<RTFocusCamera>().SetTargetCamera(scene.Camera);
            // The camera boundaries go to ModelLoader below; the input handler shares IsBuilding
            // and IsAdvancedModeActive with the buttons and the selection.
            var boundaries = scene.Camera.gameObject.AddComponent<CameraBoundaries>();
            var cameraInput = scene.Camera.gameObject.AddComponent<CameraInputHandler>();
            Host.Set(cameraInput, "isBuilding", IsBuilding);
            Host.Set(cameraInput, "isAdvancedModeActive", IsAdvancedModeActive);
            scene.Grounds = new GameObject("Grounds").transform;
            // Stretched 2.2 times on x and z, so a ground group placed under it has its 30 by 30
            // bounds cover 66 by 66.
            scene.Grounds.localScale = new Vector3(2.2f, 1f, 2.2f);
            scene.NewModels = new GameObject("NewModels").transform;
            scene.LoadedModels = new GameObject("LoadedModels").transform;

            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).transform;
            scene.Menus = canvas;
            scene.SideBar = Ui<CanvasGroup>("SideBar", canvas);
            scene.PackButtons = Ui<RectTransform>("PackButtons", scene.SideBar.transform);
            scene.PreviewPanel = Ui<RectTransform>("PreviewPanel", canvas);
            // Zero width, so the preview panel starts collapsed.
            scene.PreviewPanel.localScale = new Vector3(0f, 1f, 1f);
            scene.Previews = Ui<RectTransform>("Previews", scene.PreviewPanel);
            scene.Save = Ui<Button>("Save", canvas);
            // On click the listener calls Raise on saveClicked; TorneZaManager holds the same
            // event as onSaveClicked.
            Host.AddPersistentListener(scene.Save.onClick, saveClicked, "Raise");
            scene.Exit = Ui<Button>("Exit", canvas);
            scene.Notification = Ui<NotificationManager>("Notification", canvas);
            scene.Notification.gameObject.SetActive(false);

            // Cancel and Confirm start hidden; CancelButton shares IsBuilding and ConfirmButton
            // shares IsAdvancedModeActive.
            scene.Cancel = Ui<Button>("Cancel", canvas);
            var cancel = scene.Cancel.gameObject.AddComponent<CancelButton>();
            Host.Set(cancel, "button", scene.Cancel);
            Host.Set(cancel, "cancelAction", cancelClicked);
            Host.Set(cancel, "isBuilding", IsBuilding);
            scene.Cancel.gameObject.SetActive(false);
            scene.Confirm = Ui<Button>("Confirm", canvas);
            var confirm = scene.Confirm.gameObject.AddComponent<ConfirmButton>();
            Host.Set(confirm, "button", scene.Confirm);
            Host.Set(confirm, "confirmAction", confirmClicked);
            Host.Set(confirm, "isAdvancedModeActive", IsAdvancedModeActive);
            scene.Confirm.gameObject.SetActive(false);

            // Bound to IsCollisionEnabled, which starts true; the handle's on and off places are
            // read from two child RectTransforms.
            scene.CollisionSwitch = Ui<Button>("CollisionSwitch", scene.SideBar.transform);
            var collisionSwitch = scene.CollisionSwitch.gameObject.AddComponent<Switch>();
            Host.Set(collisionSwitch, "button", scene.CollisionSwitch);
            Host.Set(collisionSwitch, "background", Ui<Image>("Background", scene.CollisionSwitch.transform));
            Host.Set(collisionSwitch, "handle", Ui<Image>("Handle", scene.CollisionSwitch.transform));
            Host.Set(collisionSwitch, "handleEnabledPosition", Ui<RectTransform>("On", scene.CollisionSwitch.transform));
            Host.Set(collisionSwitch, "handleDisabledPosition", Ui<RectTransform>("Off", scene.CollisionSwitch.transform));
            Host.Set(collisionSwitch, "boolVariable", IsCollisionEnabled);

            // The upload panel is built by PackButton like the prefab, and UploadModelController
            // holds it together with the holder of the FileLoad and Upload buttons.
            ModelPackButton uploadPanel = PackButton(Ui<RectTransform>("UploadPanel", scene.SideBar.transform).gameObject);
            scene.UploadPanel = uploadPanel.GetComponent<Button>();
            Transform holder = Ui<RectTransform>("UploadButtons", scene.SideBar.transform);
            scene.FileLoad = Ui<Button>("FileLoad", holder);
            scene.Upload = Ui<Button>("Upload", holder);
            var uploadController = holder.gameObject.AddComponent<UploadModelController>();
            Host.Set(uploadController, "buttonHolder", holder);
            Host.Set(uploadController, "packBtn", uploadPanel);

            // All manager components sit on one GameObject; the UIManager sits on the canvas.
            var manager = new GameObject("TorneZaManager").AddComponent<TorneZaManager>();
            var modelLoader = manager.gameObject.AddComponent<ModelLoader>();
            scene.FileLoader = manager.gameObject.AddComponent<FileLoader>();
            var uploader = manager.gameObject.AddComponent<FileUploader>();
            var dragAndDrop = manager.gameObject.AddComponent<DragAndDrop>();
            var select = manager.gameObject.AddComponent<SelectObject>();
            var spawnMenu = manager.gameObject.AddComponent<SpawnContextMenu>();
            var ui = Ui<UIManager>("UIManager", canvas);
            // placeObject is both the manager's dragAndDropObjectEvent and DragAndDrop's
            // onNewObjectSelected, which links the two; the manager also gets the scene parents,
            // the notification and the FileLoader.
            Set(manager, ("onModelSelected", modelSelected), ("dragAndDropObjectEvent", placeObject), ("objectsInScene", ObjectsInScene), ("assetDatabase", torneZaAssets),
                ("isCollisionEnabled", IsCollisionEnabled), ("isPlacingExistingObject", IsPlacingExistingObject), ("gLTFastDeferAgent", DeferAgent),
                ("buildableObjectReferences", BuildableObjectReferences), ("builderApi", BuilderApi), ("onSaveClicked", saveClicked), ("showLoadingPopup", showLoadingPopup),
                ("torneZaData", TorneZaData), ("gameSceneManager", GameSceneManager), ("newModelsParent", scene.NewModels), ("loadedModelsParent", scene.LoadedModels),
                ("notification", scene.Notification), ("fileLoader", scene.FileLoader), ("settings", SettingApi), ("userAssetApi", UserAssetApi), ("progress", UploadProgress));
            // ModelLoader gets the grounds parent, the camera and its boundaries, and the
            // torneZaBlocks whose ground groups RegisterTorneZa built.
            Set(modelLoader, ("gameApi", GameApi), ("torneZaBlocks", torneZaBlocks), ("torneZaData", TorneZaData), ("torneZaManager", manager), ("builderCamera", scene.Camera),
                ("groundParent", scene.Grounds), ("cameraBoundaries", boundaries));
            // showLoadingPopup is shared by the manager, FileLoader and FileUploader, and
            // UIManager holds it as isProcessing; UploadProgress is shared the same way, as
            // progress.
            Set(scene.FileLoader, ("browserFileUploadDownload", fileUploadDownload), ("fileLoadButton", scene.FileLoad), ("buildableObjectReferences", BuildableObjectReferences),
                ("parent", scene.LoadedModels.gameObject), ("modelLoader", modelLoader), ("showLoadingPopup", showLoadingPopup), ("objectsInScene", ObjectsInScene));
            Set(uploader, ("userAssetApi", UserAssetApi), ("fileLoader", scene.FileLoader), ("setting", SettingApi), ("torneZaData", TorneZaData), ("objectsInScene", ObjectsInScene),
                ("uploadButton", scene.Upload), ("showLoadingPopup", showLoadingPopup), ("progress", UploadProgress), ("notification", scene.Notification));
            Set(dragAndDrop, ("onNewObjectSelected", placeObject), ("isBuilding", IsBuilding), ("isCollisionEnabledVariable", IsCollisionEnabled), ("isSnappingEnabledVariable", isSnappingEnabled),
                ("onCancelClicked", cancelClicked), ("isPlacingExistingObject", IsPlacingExistingObject), ("objectsInScene", ObjectsInScene));
            // SelectObject and SpawnContextMenu share contextMenuPlace; SelectObject's
            // advanced-mode confirm and cancel are confirmClicked and cancelClicked.
            Set(select, ("isCurrentlyBuilding", IsBuilding), ("placeToSpawnContextMenu", contextMenuPlace), ("isObjectSelected", isObjectSelected), ("onDeleteClicked", deleteClicked),
                ("onPlaceAgainClicked", placeAgainClicked), ("objectsInScene", ObjectsInScene), ("placeObjectEvent", placeObject), ("isPlacingExistingObject", IsPlacingExistingObject),
                ("onAdvancedAction", advancedAction), ("isAdvancedModeActive", IsAdvancedModeActive), ("onAdvancedModeConfirmClicked", confirmClicked), ("onAdvancedModeCancelClicked", cancelClicked));
            Set(spawnMenu, ("contextMenuPrefab", contextMenuPrefab), ("spawnParent", canvas), ("placeToSpawnContextMenu", contextMenuPlace));
            Set(ui, ("assetDatabase", torneZaAssets), ("onModelSelected", modelSelected), ("sideBarCanvasGroup", scene.SideBar), ("modelPackButtonPrefab", packButtonPrefab),
                ("modelPackButtonParent", scene.PackButtons), ("modelPreviewButtonPrefab", previewButtonPrefab), ("modelPreviewImageParent", scene.Previews), ("previewPanel", scene.PreviewPanel),
                ("placeObjectEvent", placeObject), ("cancelButton", cancel), ("cancelAction", cancelClicked), ("isBuilding", IsBuilding), ("isAdvancedModeActive", IsAdvancedModeActive),
                ("advancedModeConfirmButton", scene.Confirm), ("isObjectSelected", isObjectSelected), ("processingPopup", processingPopupPrefab), ("isProcessing", showLoadingPopup),
                ("progress", UploadProgress), ("exitButton", scene.Exit), ("gameSceneManager", GameSceneManager), ("uploadModelController", uploadController));
            Editor = scene;
        }

        private static void Set(Object target, params (string field, object value)[] fields)
        {
            // Applies the pairs in the given order; with no pairs it does nothing.
            foreach ((string field, object value) in fields) Host.Set(target, field, value);
        }
    }
}
