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
            Near(start + new Vector3(85.8f, 26f, -85.8f), Editor.Camera.transform.position);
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
    }
}
