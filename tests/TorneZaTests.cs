using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using City.Block;
using Cysharp.Threading.Tasks;
using Example;
using Ricimi;
using RTG;
using StandIn;
using TMPro;
using TorneZa.Objects;
using Ui;
using Ui.LandView;
using Ui.PauseMenu;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Gltf = SharpGLTF.Schema2;
using Num = System.Numerics;

namespace Tests
{
    /// <summary>The advanced editor on block C1 (group 3, at 40, 0, 40), owned by alice.</summary>
    public class TorneZaTests : CityTest
    {
        private const string Wallet = "alice", BlockId = "C1";
        private static readonly Vector3 Centre = new Vector3(40f, 0f, -40f);
        private readonly string folder = Directory.CreateTempSubdirectory("tornezatests").FullName;
        private Button torneZaButton;

        private CityWorld.TorneZaScene Editor => World.Editor;

        private void StartCity(bool purchased = true, params (string type, string key, string value)[] settings)
        {
            List<global::Server.SettingDto> stored = Store.Data.Settings;
            foreach ((string type, string key, string value) in settings) stored[stored.FindIndex(s => s.Type == type && s.Key == key)] = new global::Server.SettingDto(type, key, value);
            Store.GrantBlock(Wallet, BlockId);
            if (purchased) Store.GrantTorneZa(Wallet, BlockId);
            World.BuildScenes();
            Host.Frame();
            World.Token.SetToken(Wallet);
            World.GameSceneManager.StartCity();
            Host.RunUntil(() => World.Slider.value == 100f && !World.Progress.gameObject.activeSelf);
        }

        /// <summary>The build menu's land list (with the city's message box), C1 selected in it.</summary>
        private void SelectLandInTheList()
        {
            var menu = Host.CreateAsset<MenuPopupManager>(("blocks", World.Blocks));
            Host.Set(menu, "landListPrefab", Host.Prefab("LandList", root =>
            {
                root.AddComponent<Popup>();
                var list = root.AddComponent<LandList>();
                foreach (string name in new[] { "teleport", "builder", "torneZa" })
                {
                    var button = new GameObject(name).AddComponent<Button>();
                    button.transform.SetParent(root.transform);
                    Host.Set(list, name, button);
                }
                Host.Set(list, "blocks", World.Blocks);
                Host.Set(list, "gameSceneManager", World.GameSceneManager);
                Host.Set(list, "torneZaData", World.TorneZaData);
                Host.Set(list, "menuPopupManager", menu);
                Host.Set(list, "teleportManager", World.TeleportManager);
                Host.Set(list, "setting", World.SettingApi);
            }).GetComponent<Popup>());
            Transform canvas = null;
            Host.Build(() =>
            {
                canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).transform;
                var box = new GameObject("MessageBox").AddComponent<MessageBox>();
                box.transform.SetParent(canvas);
                box.Text = box.gameObject.AddComponent<TextMeshProUGUI>();
                box.MessageParent = new GameObject("Background").AddComponent<Image>();
            });
            menu.OpenClose(canvas, GameMenu.Build);
            Host.Frame();
            LandList lands = UnityEngine.Object.FindObjectOfType<LandList>();
            torneZaButton = lands.transform.Find("torneZa").GetComponent<Button>();
            lands.OnLandSelect(World.Blocks.GetBlockDto(BlockId));
        }

        private void OpenFromTheLandList()
        {
            SelectLandInTheList();
            Host.ClickButton(torneZaButton);
            Host.RunUntil(() => World.TorneZaData.GroundObject != null && !World.Progress.gameObject.activeSelf);
            Host.Frame();
        }

        /// <summary>Opens the editor and puts its camera above the block, looking at it from the front.</summary>
        private void OpenEditor(params (string type, string key, string value)[] settings)
        {
            StartCity(true, settings);
            OpenFromTheLandList();
            Editor.Camera.transform.position = Centre + new Vector3(0f, 20f, -30f);
            Editor.Camera.transform.LookAt(Centre);
        }

        private void Point(Vector3 world)
        {
            Host.MoveMouse(Editor.Camera.WorldToScreenPoint(world));
            Host.Frames(3);
        }

        private static void Click()
        {
            Host.Press(Mouse.current.leftButton);
            Host.Frame();
            Host.Release(Mouse.current.leftButton);
            Host.Frames(2);
        }

        /// <summary>Picks a model of a pack in the sidebar; it comes held by drag and drop.</summary>
        private BuildableObject Pick(int pack)
        {
            Host.ClickButton(Editor.PackButtons.GetChild(pack).GetComponent<Button>());
            Host.ClickButton(Editor.Previews.GetChild(Editor.Previews.childCount - 1).GetComponent<Button>());
            return Editor.NewModels.GetChild(Editor.NewModels.childCount - 1).GetComponent<BuildableObject>();
        }

        private BuildableObject Place(Vector3 at)
        {
            BuildableObject box = Pick(0);
            Point(at);
            Click();
            return box;
        }

        private void Select(BuildableObject piece)
        {
            Point(piece.transform.TransformPoint(new Vector3(0f, 0.5f, 0f)));
            Click();
        }

        private void ClickMenu(string button) => Host.ClickButton(Editor.Menus.GetComponentInChildren<TorneZa.UI.ContextMenu>().transform.Find(button).GetComponent<Button>());

        private bool Invalid(BuildableObject piece) => piece.GetComponentInChildren<Renderer>().sharedMaterial == World.BuildableObjectReferences.InvalidBuildMaterial;

        private static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, expected + " vs " + actual);

        /// <summary>A .glb of a tetrahedron, its node named to give the file the wanted size.</summary>
        private string Glb(string fileName, int nameLength = 4)
        {
            var model = Gltf.ModelRoot.CreateModel();
            float[] positions = { 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 1 };
            int[] indices = { 0, 1, 2, 0, 1, 3, 0, 2, 3, 1, 2, 3 };
            Gltf.Accessor Accessor(Array values, Gltf.BufferMode mode, SharpGLTF.Memory.AttributeFormat format, int count)
            {
                var bytes = new byte[values.Length * 4];
                Buffer.BlockCopy(values, 0, bytes, 0, bytes.Length);
                Gltf.Accessor accessor = model.CreateAccessor();
                accessor.SetData(model.UseBufferView(bytes, 0, null, 0, mode), 0, count, format);
                return accessor;
            }
            Gltf.Mesh mesh = model.CreateMesh("Tetra");
            Gltf.MeshPrimitive primitive = mesh.CreatePrimitive();
            primitive.SetVertexAccessor("POSITION", Accessor(positions, Gltf.BufferMode.ARRAY_BUFFER, SharpGLTF.Memory.AttributeFormat.Float3, 4));
            primitive.SetIndexAccessor(Accessor(indices, Gltf.BufferMode.ELEMENT_ARRAY_BUFFER, new SharpGLTF.Memory.AttributeFormat(Gltf.IndexEncodingType.UNSIGNED_INT), 12));
            model.UseScene("Main").CreateNode(new string('n', nameLength)).Mesh = mesh;
            string path = Path.Combine(folder, fileName);
            File.WriteAllBytes(path, model.WriteGLB().ToArray());
            return path;
        }

        private void LoadFile(string path)
        {
            GameObject before = Editor.FileLoader.Model;
            Host.ClickButton(Editor.UploadPanel);
            Host.ClickButton(Editor.FileLoad);
            Host.NextFileDialog(path);
            Host.RunUntil(() => Editor.FileLoader.Model != before && World.ObjectsInScene.UploadedModels.Values.Any(m => m.ModelObject == Editor.FileLoader.Model));
        }

        [Fact]
        public void TheLandListOpensTheEditorOnlyOnceThePurchaseIsGranted()
        {
            StartCity(purchased: false);
            SelectLandInTheList();
            Host.ClickButton(torneZaButton);
            Assert.StartsWith("You did not purchase torneza for this block. <link=\"https://store.example/torneza\">", MessageBox.Instance.Text.text);
            Host.Frames(5);
            Assert.False(SceneManager.GetSceneByName("TorneZa").IsValid());
            Assert.Null(World.TorneZaData.EditingBlockDto);

            Store.GrantTorneZa(Wallet, BlockId);
            UniTask refresh = World.Blocks.GetUserData();
            Host.RunUntil(() => refresh.Status != UniTaskStatus.Pending);
            OpenFromTheLandList();

            Assert.Equal(BlockId, World.TorneZaData.EditingBlockDto.Id);
            Assert.Equal("TorneZa", SceneManager.GetActiveScene().name);
            Assert.False(SceneManager.GetSceneByName("GangnamCity").IsValid() || SceneManager.GetSceneByName("Zone1").IsValid());
            Assert.Equal(100f, World.Slider.value);
            Transform ground = World.TorneZaData.GroundObject.transform;
            Assert.Equal("Ground3(Clone)", ground.name);
            Near(Centre, ground.position);
            Near(new Vector3(2.2f, 1f, 2.2f), ground.lossyScale);
            Vector3 start = Centre + new Vector3(-1.1f, 0.6f, -1.1f);
            Near(new Vector3(start.x, 1f, start.z), Editor.Camera.transform.position);
            Editor.Camera.transform.position = new Vector3(500f, 500f, -500f);
            Host.Frame();
            Near(start + new Vector3(85.8f, 27.3f, -85.8f), Editor.Camera.transform.position);
        }

        [Fact]
        public void TheSidebarShowsAPackPerButtonItsPreviewsRaisesAModelAndExits()
        {
            OpenEditor();
            Assert.Equal(2, Editor.PackButtons.childCount);
            Button basic = Editor.PackButtons.GetChild(0).GetComponent<Button>();
            Host.ClickButton(basic);
            Assert.Equal(Vector3.one, Editor.PreviewPanel.localScale);
            Assert.Equal(1, Editor.Previews.childCount);
            Host.ClickButton(basic);
            Assert.Equal(new Vector3(0f, 1f, 1f), Editor.PreviewPanel.localScale);

            BuildableObject box = Pick(0);
            Assert.Equal("box(Clone)", box.name);
            Assert.Equal(new Vector3(0f, 1f, 1f), Editor.PreviewPanel.localScale);
            Assert.True(World.IsBuilding.Value);
            Assert.True(Editor.Cancel.gameObject.activeSelf);
            Assert.False(Host.ClickButton(basic));
            Assert.False(MonoSingleton<RTFocusCamera>.Get.Settings.CanProcessInput);

            Host.ClickButton(Editor.Exit);
            Host.RunUntil(() => SceneManager.GetSceneByName("GangnamCity").isLoaded && !World.Progress.gameObject.activeSelf);
            Assert.False(SceneManager.GetSceneByName("TorneZa").IsValid());
        }

        [Fact]
        public void ANewObjectFollowsTheMouseTurnsScalesAndIsPlacedOnRelease()
        {
            OpenEditor();
            BuildableObject box = Pick(0);
            Point(Centre + new Vector3(3f, 0f, 2f));
            Near(Centre + new Vector3(3f, 0f, 2f), box.transform.position);
            Assert.False(Invalid(box));

            Host.Scroll(new Vector2(0f, 1f));
            Host.Frame();
            Assert.Equal(45f, box.transform.eulerAngles.y, 3);
            Host.Press(Keyboard.current.leftCtrlKey);
            Host.Scroll(new Vector2(0f, 1f));
            Host.Frame();
            Host.Release(Keyboard.current.leftCtrlKey);
            Near(Vector3.one * 1.1f, box.transform.localScale);
            Assert.Equal(45f, box.transform.eulerAngles.y, 3);

            Click();
            Assert.False(World.IsBuilding.Value);
            Assert.False(Editor.Cancel.gameObject.activeSelf);
            Assert.True(MonoSingleton<RTFocusCamera>.Get.Settings.CanProcessInput);
            Assert.Equal(LayerMask.NameToLayer("BuilderModel"), box.GetComponentInChildren<Renderer>().gameObject.layer);
            Assert.False(box.GetComponentInChildren<BoxCollider>().isTrigger);
            Assert.Same(box, World.ObjectsInScene.Models.Single().BuildableObject);
            Point(Centre);
            Near(Centre + new Vector3(3f, 0f, 2f), box.transform.position);
        }

        [Theory]
        [InlineData(0, 0f, 0f, 0f, true)]
        [InlineData(0, -11f, 0f, 6.6f, false)]
        [InlineData(0, 20f, 0f, 36f, false)]
        [InlineData(1, 0f, 0f, 0f, false)]
        [InlineData(1, 5f, 6f, 21f, false)]
        [InlineData(1, 5f, 3f, 20.9f, true)]
        public void AnObjectIsPlacedOnlyOnItsKindOfSurfaceInsideTheBoundary(int pack, float x, float y, float z, bool valid)
        {
            OpenEditor();
            BuildableObject piece = Pick(pack);
            Point(Centre + new Vector3(x, y, z));
            Assert.Equal(!valid, Invalid(piece));
            Click();
            Assert.Equal(!valid, World.IsBuilding.Value);
            if (pack == 1 && valid) Assert.Equal(180f, piece.transform.eulerAngles.y, 3);
        }

        [Fact]
        public void AnOverlapIsRefusedWhileCollisionIsOnAndNearSnapPointsSnap()
        {
            OpenEditor();
            Vector3 at = Centre + new Vector3(2f, 0f, 2f);
            BuildableObject first = Place(at);
            BuildableObject second = Pick(0);
            Point(at + new Vector3(0.3f, 0f, 0f));
            Assert.True(Invalid(second));
            Click();
            Assert.True(World.IsBuilding.Value);

            Point(at + new Vector3(1.9f, 0f, 0f));
            Near(at + new Vector3(1.9f, 0f, 0f), second.transform.position);
            Point(at + new Vector3(1.4f, 0f, 0f));
            Near(at + new Vector3(1.1f, 0f, 0f), second.transform.position);
            Assert.False(Invalid(second));
            Click();
            Assert.False(World.IsBuilding.Value);
            Assert.False(first.transform.Find("SnapPoint").gameObject.activeSelf);

            Host.ClickButton(Editor.CollisionSwitch);
            BuildableObject third = Pick(0);
            Point(at);
            Assert.False(Invalid(third));
            Click();
            Assert.Equal(3, World.ObjectsInScene.Models.Count);
        }

        [Fact]
        public void CancelDestroysANewObjectAndPutsAnExistingOneBack()
        {
            OpenEditor();
            Vector3 at = Centre + new Vector3(-2f, 0f, 2f);
            BuildableObject box = Place(at);
            BuildableObject fresh = Pick(0);
            Point(Centre);
            Host.ClickButton(Editor.Cancel);
            Host.Frame();
            Assert.True(fresh == null);
            Assert.False(World.IsBuilding.Value);
            Assert.False(Editor.Cancel.gameObject.activeSelf);

            Select(box);
            ClickMenu("placeAgainButton");
            Assert.True(World.IsPlacingExistingObject.Value && World.IsBuilding.Value);
            Point(Centre + new Vector3(5f, 0f, 5f));
            Near(Centre + new Vector3(5f, 0f, 5f), box.transform.position);
            Host.Press(Keyboard.current.escapeKey);
            Host.Frame();
            Host.Release(Keyboard.current.escapeKey);
            Host.Frame();
            Near(at, box.transform.position);
            Assert.False(World.IsBuilding.Value);
            Assert.Same(box, World.ObjectsInScene.Models.Single().BuildableObject);
        }

        [Fact]
        public void AClickSelectsAPlacedObjectWithItsMenuOnScreenAndAnotherClickOrAMoveKeyDropsIt()
        {
            OpenEditor();
            Ray left = Editor.Camera.ScreenPointToRay(new Vector3(30f, 400f));
            BuildableObject box = Place(left.GetPoint(-left.origin.y / left.direction.y));
            int selected = LayerMask.NameToLayer("BuilderSelectedModel");
            Renderer body = box.GetComponentInChildren<Renderer>();
            Select(box);
            Assert.Equal(selected, body.gameObject.layer);
            RectTransform menu = (RectTransform)Editor.Menus.GetComponentInChildren<TorneZa.UI.ContextMenu>().transform;
            Assert.Equal(100f, menu.position.x, 3);
            Assert.False(Host.ClickButton(Editor.PackButtons.GetChild(0).GetComponent<Button>()));

            Point(Centre);
            Click();
            Assert.NotEqual(selected, body.gameObject.layer);
            Assert.Null(Editor.Menus.GetComponentInChildren<TorneZa.UI.ContextMenu>());
            Select(box);
            Host.Press(Keyboard.current.wKey);
            Host.Frame();
            Host.Release(Keyboard.current.wKey);
            Assert.NotEqual(selected, body.gameObject.layer);

            Host.SetPointerOverUI(true);
            Select(box);
            Host.SetPointerOverUI(false);
            Assert.NotEqual(selected, body.gameObject.layer);
            Pick(0);
            Select(box);
            Assert.NotEqual(selected, body.gameObject.layer);
        }

        [Fact]
        public void TheMenuDeletesTheSelectedObjectOrPlacesItAgain()
        {
            OpenEditor();
            BuildableObject kept = Place(Centre + new Vector3(-3f, 0f, 0f));
            BuildableObject deleted = Place(Centre + new Vector3(3f, 0f, 0f));
            Select(deleted);
            ClickMenu("deleteButton");
            Host.Frame();
            Assert.True(deleted == null);
            Assert.Null(Editor.Menus.GetComponentInChildren<TorneZa.UI.ContextMenu>());
            Assert.Same(kept, World.ObjectsInScene.Models.Single().BuildableObject);

            Select(kept);
            ClickMenu("placeAgainButton");
            Point(Centre + new Vector3(0f, 0f, 6f));
            Click();
            Near(Centre + new Vector3(0f, 0f, 6f), kept.transform.position);
            Assert.False(World.IsBuilding.Value);
        }

        [Theory]
        [InlineData("advancedMoveButton", 2f, 0f, 1f)]
        [InlineData("advancedRotateButton", 0f, 30f, 0f)]
        [InlineData("advancedScaleButton", 1f, 0f, 0f)]
        public void AGizmoChangeIsKeptOnConfirmAndUndoneOnCancel(string button, float x, float y, float z)
        {
            OpenEditor();
            BuildableObject box = Place(Centre);
            foreach (Button end in new[] { Editor.Confirm, Editor.Cancel })
            {
                Select(box);
                (Vector3 position, Quaternion rotation, Vector3 scale) before = (box.transform.position, box.transform.rotation, box.transform.localScale);
                ClickMenu(button);
                Host.Frame();
                Assert.True(Editor.Confirm.gameObject.activeSelf && Editor.Cancel.gameObject.activeSelf);
                Assert.Null(Editor.Menus.GetComponentInChildren<TorneZa.UI.ContextMenu>());
                Assert.True(MonoSingleton<RTFocusCamera>.Get.Settings.CanProcessInput);
                Assert.True(Host.DragGizmo(Host.EngineGizmos.Single(), new Vector3(x, y, z)));
                (Vector3 position, Quaternion rotation, Vector3 scale) dragged = (box.transform.position, box.transform.rotation, box.transform.localScale);
                Assert.NotEqual(before, dragged);

                Host.ClickButton(end);
                Host.Frame();
                Assert.Empty(Host.EngineGizmos);
                Assert.False(World.IsAdvancedModeActive.Value || World.IsBuilding.Value);
                Assert.Equal(end == Editor.Confirm ? dragged : before, (box.transform.position, box.transform.rotation, box.transform.localScale));
                Assert.NotEqual(LayerMask.NameToLayer("BuilderSelectedModel"), box.GetComponentInChildren<Renderer>().gameObject.layer);
            }
        }

        [Fact]
        public void TheCollisionSwitchRechecksTheLoadedObjectsAndMarksTheOverlappingOnes()
        {
            global::Server.BuildingDto Box(float x) => new global::Server.BuildingDto("box", "basic", null, null, new global::Server.Vector3(Centre.x + x, 0f, Centre.z),
                new global::Server.Vector3(0f, 0f, 0f), new global::Server.Vector3(1f, 1f, 1f));
            Store.SaveConstruction(new global::Server.ConstructionDto(BlockId, new List<global::Server.BuildingDto> { Box(0f), Box(0.5f), Box(5f) }));
            OpenEditor();
            BuildableObject[] loaded = World.ObjectsInScene.Models.Select(m => m.BuildableObject).ToArray();
            Assert.Equal(3, loaded.Length);
            Assert.All(loaded, piece => Assert.Equal(Editor.LoadedModels, piece.transform.parent));
            Assert.DoesNotContain(loaded, Invalid);

            Host.ClickButton(Editor.CollisionSwitch);
            Host.Frames(6);
            Host.ClickButton(Editor.CollisionSwitch);
            Host.Frames(6);
            Assert.True(World.IsCollisionEnabled.Value);
            Assert.Equal(new[] { true, true, false }, loaded.Select(Invalid));
            Assert.DoesNotContain(loaded.SelectMany(p => p.GetComponentsInChildren<BoxCollider>()), c => c.isTrigger);
        }

        [Fact]
        public void FileLoaderLoadsAPickedGlbAsTheOneUploadedModelOfTheBlock()
        {
            OpenEditor();
            LoadFile(Glb("first.glb"));
            GameObject first = Editor.FileLoader.Model;
            Assert.Same(Editor.LoadedModels, first.transform.parent);
            Near(Centre, first.transform.position);
            Assert.True(first.GetComponent<Rigidbody>().isKinematic);
            Assert.NotNull(first.GetComponent<BoxCollider>());
            Assert.NotNull(first.GetComponentInChildren<MeshFilter>().sharedMesh);
            Assert.Null(World.ObjectsInScene.UploadedModels[first.GetComponent<BuildableObject>()].UploadedModelDto);
            Assert.Equal("first.glb", Editor.FileLoader.FileName);

            LoadFile(Glb("second.glb"));
            Host.Frame();
            Assert.True(first == null);
            Assert.Equal(Editor.FileLoader.Model, World.ObjectsInScene.UploadedModels.Values.Single().ModelObject);
            Assert.Equal("second.glb", Editor.FileLoader.FileName);
        }

        [Theory]
        [InlineData(null, "Select a file")]
        [InlineData("large.glb", "File size limit")]
        [InlineData("model.bin", "File size limit")]
        public void TheUploaderRefusesNoFileALargeOneOrOneNotGlb(string file, string title)
        {
            OpenEditor(("UserAsset", "TotalModelSize", "1"));
            if (file != null) LoadFile(Glb(file, file.StartsWith("large") ? 3000 : 4));
            Host.ClickButton(Editor.Upload);
            Host.Frames(5);
            Assert.True(Editor.Notification.gameObject.activeSelf);
            Assert.Equal(title, Editor.Notification.title);
            Assert.Empty(Store.Assets(Wallet, new[] { BlockId }));
        }

        [Fact]
        public void TheUploaderSendsTheModelInChunksWithProgress()
        {
            OpenEditor();
            LoadFile(Glb("model.glb", 600000));
            var progress = new List<float>();
            World.UploadProgress.OnValueChanged += progress.Add;
            Host.ClickButton(Editor.Upload);
            Host.RunUntil(() => World.ObjectsInScene.UploadedModels.Values.Single().UploadedModelDto != null);
            Host.Frame();

            global::Server.UserAssetDto stored = Store.Assets(Wallet, new[] { BlockId }).Single();
            Assert.Equal("model.glb", stored.FileName);
            Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "model.glb")), Store.FileBytes(stored.UniqueId, "model.glb"));
            Assert.Equal(stored.UniqueId, World.ObjectsInScene.UploadedModels.Values.Single().UploadedModelDto.UniqueId);
            Assert.Equal(new[] { 0f, 0.5f }, progress);
            Assert.Null(Editor.Menus.GetComponentInChildren<Popup>());
            Assert.False(Editor.Notification.gameObject.activeSelf);
        }

        [Fact]
        public void SaveRefusesTooManyObjectsAndObjectsOutOfTheBlock()
        {
            OpenEditor(("Construction", "MaxBuildingLimit", "1"));
            Place(Centre + new Vector3(-3f, 0f, 0f));
            BuildableObject moved = Place(Centre + new Vector3(3f, 0f, 0f));
            Host.ClickButton(Editor.Save);
            Host.Frames(5);
            Assert.Equal("you exceed building count limit. 2/1.5", Editor.Notification.description);

            Select(moved);
            ClickMenu("advancedMoveButton");
            Host.DragGizmo(Host.EngineGizmos.Single(), new Vector3(100f, 0f, 0f));
            Host.ClickButton(Editor.Confirm);
            Host.ClickButton(Editor.Save);
            Host.Frames(5);
            Assert.Equal("There is one or more object which is out of block bounds.", Editor.Notification.description);
            Assert.Equal("TorneZa", SceneManager.GetActiveScene().name);
            Assert.Null(Store.GetConstruction(BlockId));
        }

        [Fact]
        public void SaveUploadsThePendingModelSavesTheConstructionAndTheCityAndTheEditorShowIt()
        {
            OpenEditor();
            Vector3 at = Centre + new Vector3(2f, 0f, -3f);
            Place(at);
            LoadFile(Glb("house.glb"));
            Host.ClickButton(Editor.Save);
            Host.RunUntil(() => SceneManager.GetSceneByName("Zone1").isLoaded && !World.Progress.gameObject.activeSelf);

            string uniqueId = Store.Assets(Wallet, new[] { BlockId }).Single().UniqueId;
            List<global::Server.BuildingDto> saved = Store.GetConstruction(BlockId).Buildings;
            Assert.Equal(("box", "basic", null), (saved[0].ModelId, saved[0].PackageId, saved[0].ModelUniqueId));
            Near(at, new Vector3(saved[0].Position.X, saved[0].Position.Y, saved[0].Position.Z));
            Assert.Equal((null, null, uniqueId), (saved[1].ModelId, saved[1].PackageId, saved[1].ModelUniqueId));
            Transform viewer = UnityEngine.Object.FindObjectsOfType<BlockDetail>().Single(b => b.BlockId == BlockId).ConstructionViewer.transform;
            viewer.GetComponent<City.Construction.ConstructionViewer>().Reload().Forget();
            Host.RunUntil(() => viewer.childCount == 2 && viewer.GetComponentInChildren<MeshFilter>() != null);

            OpenFromTheLandList();
            Host.RunUntil(() => World.ObjectsInScene.UploadedModels.Count == 1);
            Near(at, World.ObjectsInScene.Models.Single().BuildableObject.transform.position);
            Assert.Equal(uniqueId, World.ObjectsInScene.UploadedModels.Values.Single().UploadedModelDto.UniqueId);
            Assert.NotNull(World.ObjectsInScene.UploadedModels.Values.Single().ModelObject.GetComponentInChildren<MeshFilter>());
        }
    }
}
