/*
 * Exercises the block editor end to end. Each test grants a block and the editor to one wallet,
 * starts the city and opens the editor from the owned-land list. It then drives the editor with
 * simulated mouse moves, key presses and button clicks. The helpers build on one another:
 * OpenEditor starts the city and aims the editor camera, and Point projects a world point to the
 * screen so picking, placing and selecting go through ordinary input. Results are read from scene
 * objects, the shared ObjectsInScene data and the store, so a change can be followed from input to
 * saved construction.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using City.Block;
using City.Construction;
using Example;
using Ricimi;
using RTG;
using StandIn;
using TorneZa.Objects;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ContextMenu = TorneZa.UI.ContextMenu;
using Srv = Server;

namespace Tests
{
    /// <summary>The advanced editor on block C1 (group 3, at 40, 0, 40 in Blocks.json, so at 40, 0, -40 in the world), owned by alice.</summary>
    public class TorneZaTests : CityTest
    {
        /// <summary>
        /// Every grant and store query in these tests uses this wallet and block pair.
        /// </summary>
        private const string Wallet = "alice", BlockId = "C1";
        /// <summary>
        /// Positions in the editor are given relative to this point through At.
        /// </summary>
        private static readonly Vector3 Centre = new Vector3(40f, 0f, -40f);
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own temp folder for the
        /// files GlbFile writes.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory("tornezatests").FullName;

        private CityWorld.TorneZaScene Editor => World.Editor;

        /// <summary>
        /// Looked up on each read, so it is null whenever no context menu is open, which several
        /// tests assert.
        /// </summary>
        private ContextMenu Menu => Editor.Menus.GetComponentInChildren<ContextMenu>();

        /// <summary>
        /// Read from the store on each use, so it reflects uploads made since the last read.
        /// </summary>
        private IEnumerable<Srv.UserAssetDto> Assets => Store.Assets(Wallet, new[] { BlockId });

        private void StartCity(params (string type, string key, string value)[] settings)
        {
            List<Srv.SettingDto> stored = Store.Data.Settings;
            // Each override replaces the stored setting with the same type and key. A pair that is
            // not already stored gives index -1, and the assignment then throws, so overrides can
            // only change existing settings.
            foreach ((string type, string key, string value) in settings) stored[stored.FindIndex(s => s.Type == type && s.Key == key)] = new Srv.SettingDto(type, key, value);
            // Ownership and the editor right are both granted before the city starts.
            Store.GrantBlock(Wallet, BlockId);
            Store.GrantTorneZa(Wallet, BlockId);
            StartCityAs(Wallet);
        }

        /// <summary>Opens the editor from the city's owned-land list (the build key's popup), C1 selected in it.</summary>
        private void OpenFromTheLandList()
        {
            // The build key opens the land list in the pause menu, and one frame passes before its
            // children are looked up.
            Host.PerformAction(CityWorld.BuildKey);
            Host.Frame();
            Transform lands = World.PauseMenu.transform.Find("LandList(Clone)");
            // The block's entry is selected before the editor button is clicked, so the editor
            // opens on that block.
            Host.ClickObject(lands.Find("Lands/" + BlockId).gameObject);
            Host.ClickButton(lands.Find("torneZa").GetComponent<Button>());
            // Waits for the editor's ground to exist and the progress bar to close, then runs one
            // more frame before any input is sent.
            Host.RunUntil(() => World.TorneZaData.GroundObject != null && !World.Progress.gameObject.activeSelf);
            Host.Frame();
        }

        /// <summary>Opens the editor and puts its camera above the block, looking at it from the front.</summary>
        private void OpenEditor(params (string type, string key, string value)[] settings)
        {
            StartCity(settings);
            OpenFromTheLandList();
            // A fixed camera 20 up and 30 back from the block makes the screen points computed
            // from world points land where expected.
            Editor.Camera.transform.position = Centre + new Vector3(0f, 20f, -30f);
            Editor.Camera.transform.LookAt(Centre);
        }

        /// <summary>
        /// The argument order is x, z, then an optional height, so At(3f, 2f) is 3 along x and 2
        /// along z at ground level.
        /// </summary>
        private static Vector3 At(float x, float z, float y = 0f) => Centre + new Vector3(x, y, z);

        private void Point(Vector3 world)
        {
            Host.MoveMouse(Editor.Camera.WorldToScreenPoint(world));
            // Three frames let the editor react to the move before the test looks at the result.
            Host.Frames(3);
        }

        private static void Tap(ButtonControl control)
        {
            Host.Press(control);
            // Press and release fall on separate frames, and two more frames follow so the click's
            // effect has run.
            Host.Frame();
            Host.Release(control);
            Host.Frames(2);
        }

        private static void Click() => Tap(Mouse.current.leftButton);

        /// <summary>Picks the model of a pack in the sidebar; it comes held by drag and drop.</summary>
        private BuildableObject Pick(int pack)
        {
            Host.ClickButton(Editor.PackButtons.GetChild(pack).GetComponent<Button>());
            // The last preview is clicked, and the model it makes is the newest child of
            // NewModels, so the last child is returned.
            Host.ClickButton(Editor.Previews.GetChild(Editor.Previews.childCount - 1).GetComponent<Button>());
            return Editor.NewModels.GetChild(Editor.NewModels.childCount - 1).GetComponent<BuildableObject>();
        }

        private BuildableObject Place(Vector3 at)
        {
            // Placement still depends on the spot being valid. Callers check World.IsBuilding when
            // the click might have been refused.
            BuildableObject box = Pick(0);
            Point(at);
            Click();
            return box;
        }

        private void Select(BuildableObject piece)
        {
            // Aims half a unit up in the piece's own frame, so the ray meets the body and not the
            // ground. The offset follows the piece's scale and rotation.
            Point(piece.transform.TransformPoint(new Vector3(0f, 0.5f, 0f)));
            Click();
        }

        /// <summary>
        /// Finds the button by child name under the open menu. With no menu open, Menu is null and
        /// this throws.
        /// </summary>
        private void ClickMenu(string button) => Host.ClickButton(Menu.transform.Find(button).GetComponent<Button>());

        /// <summary>
        /// Reads sharedMaterial, which does not create a material copy, and compares it with the
        /// shared invalid-build material.
        /// </summary>
        private bool Invalid(BuildableObject piece) => piece.GetComponentInChildren<Renderer>().sharedMaterial == World.BuildableObjectReferences.InvalidBuildMaterial;

        /// <summary>
        /// Selection is shown by moving the renderer's object to the selected-model layer.
        /// </summary>
        private static bool IsSelected(BuildableObject piece) => piece.GetComponentInChildren<Renderer>().gameObject.layer == LayerMask.NameToLayer("BuilderSelectedModel");

        private static Vector3 Position(Srv.BuildingDto building) => new Vector3(building.Position.X, building.Position.Y, building.Position.Z);

        /// <summary>
        /// The tolerance is a thousandth of a unit on the distance, and both vectors go into the
        /// failure message.
        /// </summary>
        private static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, expected + " vs " + actual);

        /// <summary>A .glb of a tetrahedron, its node's name giving the file the wanted size.</summary>
        private string GlbFile(string fileName, int nameLength = 4)
        {
            // Any file name and extension can be used, which lets a test offer a non-.glb file.
            string path = Path.Combine(folder, fileName);
            File.WriteAllBytes(path, Glb.Of(new float[] { 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 1, 1, 0, 0, 0, 1, 0, 0, 0, 1 }, nameLength));
            return path;
        }

        /// <summary>Loads a file through the upload panel's load button and the file dialog.</summary>
        private void LoadFile(string path)
        {
            // The current model is remembered so the wait below ends only on a new one.
            GameObject before = Editor.FileLoader.Model;
            Host.ClickButton(Editor.UploadPanel);
            Host.ClickButton(Editor.FileLoad);
            // Supplies the path that the dialog opened by the click above returns.
            Host.NextFileDialog(path);
            // Waits until the loader holds a new model and that model is also registered as an
            // uploaded model.
            Host.RunUntil(() => Editor.FileLoader.Model != before && World.ObjectsInScene.UploadedModels.Values.Any(m => m.ModelObject == Editor.FileLoader.Model));
        }

        [Fact]
        public void TheEditorPlacesTheGroundOfTheBlocksGroupAtTheBlockAndBoundsTheCamera()
        {
            StartCity();
            OpenFromTheLandList();
            Assert.Equal(BlockId, World.TorneZaData.EditingBlockDto.Id);
            Assert.Equal("TorneZa", SceneManager.GetActiveScene().name);
            // Opening the editor removes both the city scene and the zone scene.
            Assert.False(SceneManager.GetSceneByName("GangnamCity").IsValid() || SceneManager.GetSceneByName("Zone1").IsValid());
            Transform ground = World.TorneZaData.GroundObject.transform;
            // The ground prefab comes from the block's group.
            Assert.Equal("Ground3(Clone)", ground.name);
            Near(Centre, ground.position);
            Near(new Vector3(2.2f, 1f, 2.2f), ground.lossyScale);
            Vector3 start = At(-1.1f, -1.1f, 0.6f);
            Near(new Vector3(start.x, 1f, start.z), Editor.Camera.transform.position);
            // The camera is moved far outside and one frame is run. It is pulled back to a bound
            // measured from its start point.
            Editor.Camera.transform.position = new Vector3(500f, 500f, -500f);
            Host.Frame();
            Near(start + new Vector3(85.8f, 27.3f, -85.8f), Editor.Camera.transform.position);
        }

        [Fact]
        public void TheSidebarShowsAButtonPerPackItsPreviewsRaisesAModelAndExits()
        {
            OpenEditor();
            Assert.Equal(2, Editor.PackButtons.childCount);
            Button basic = Editor.PackButtons.GetChild(0).GetComponent<Button>();
            Host.ClickButton(basic);
            Assert.Equal(Vector3.one, Editor.PreviewPanel.localScale);
            Assert.Equal(1, Editor.Previews.childCount);
            // A second click on the same pack button collapses the panel to a zero x scale.
            Host.ClickButton(basic);
            Assert.Equal(new Vector3(0f, 1f, 1f), Editor.PreviewPanel.localScale);

            Assert.Equal("box(Clone)", Pick(0).name);
            Assert.Equal(new Vector3(0f, 1f, 1f), Editor.PreviewPanel.localScale);
            Assert.True(World.IsBuilding.Value && Editor.Cancel.gameObject.activeSelf);
            // The false result shows the pack button takes no click while an object is held.
            Assert.False(Host.ClickButton(basic));
            // The focus camera stops taking input while an object is held.
            Assert.False(MonoSingleton<RTFocusCamera>.Get.Settings.CanProcessInput);

            Host.ClickButton(Editor.Exit);
            // The wait needs both the city scene loaded and the progress bar closed.
            Host.RunUntil(() => SceneManager.GetSceneByName("GangnamCity").isLoaded && !World.Progress.gameObject.activeSelf);
            Assert.False(SceneManager.GetSceneByName("TorneZa").IsValid());
        }

        [Fact]
        public void OpeningAPackReleasesThePreviewImagesOfTheLastOne()
        {
            OpenEditor();
            Host.ClickButton(Editor.PackButtons.GetChild(0).GetComponent<Button>());
            Sprite icon = Editor.Previews.GetChild(0).Find("Icon").GetComponent<Image>().sprite;
            Host.ClickButton(Editor.PackButtons.GetChild(1).GetComponent<Button>());
            // Destroy takes effect at the end of the frame, so one frame runs before the old
            // sprite is checked.
            Host.Frame();
            Assert.True(icon == null && icon.texture == null);
        }

        [Fact]
        public void ANewObjectFollowsTheMouseTurnsScalesAndIsPlacedOnRelease()
        {
            OpenEditor();
            BuildableObject box = Pick(0);
            Point(At(3f, 2f));
            Near(At(3f, 2f), box.transform.position);
            Assert.False(Invalid(box));
            // One scroll step turns the held object 45 degrees about y.
            Host.Scroll(new Vector2(0f, 1f));
            Host.Frame();
            Assert.Equal(45f, box.transform.eulerAngles.y, 3);
            // With left Ctrl held, scrolling scales instead. One step takes a scale of 1 to 1.1
            // and leaves the 45 degrees alone.
            Host.Press(Keyboard.current.leftCtrlKey);
            Host.Scroll(new Vector2(0f, 1f));
            Host.Frame();
            Host.Release(Keyboard.current.leftCtrlKey);
            Near(Vector3.one * 1.1f, box.transform.localScale);
            Assert.Equal(45f, box.transform.eulerAngles.y, 3);

            // Releasing places the object: building ends, the camera gets input back, the model
            // moves to the placed layer, its collider stops being a trigger and it becomes the
            // only recorded model.
            Click();
            Assert.False(World.IsBuilding.Value || Editor.Cancel.gameObject.activeSelf);
            Assert.True(MonoSingleton<RTFocusCamera>.Get.Settings.CanProcessInput);
            Assert.Equal(LayerMask.NameToLayer("BuilderModel"), box.GetComponentInChildren<Renderer>().gameObject.layer);
            Assert.False(box.GetComponentInChildren<BoxCollider>().isTrigger);
            Assert.Same(box, World.ObjectsInScene.Models.Single().BuildableObject);
        }

        /// <summary>
        /// Each row gives a pack and a point as x, height and z, plus whether the spot is valid.
        /// Point uses At(x, z, y), so the column order differs from At's. A refused spot keeps the
        /// object held, so IsBuilding stays true exactly for invalid rows.
        /// </summary>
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
            Point(At(x, z, y));
            Assert.Equal(!valid, Invalid(piece));
            Click();
            Assert.Equal(!valid, World.IsBuilding.Value);
            // A pack 1 piece placed on a valid spot ends up turned to 180 degrees.
            if (pack == 1 && valid) Assert.Equal(180f, piece.transform.eulerAngles.y, 3);
        }

        [Fact]
        public void AnOverlapIsRefusedWhileCollisionIsOnAndNearSnapPointsSnap()
        {
            OpenEditor();
            BuildableObject first = Place(At(2f, 2f));
            BuildableObject second = Pick(0);
            // 0.3 units from the first box overlaps it, so the spot is refused and the click
            // leaves the object held.
            Point(At(2.3f, 2f));
            Assert.True(Invalid(second));
            Click();
            Assert.True(World.IsBuilding.Value);

            // At 1.9 units away the box follows the mouse freely. At 1.4 units away it is pulled
            // to 1.1, onto a snap point of the first box.
            Point(At(3.9f, 2f));
            Near(At(3.9f, 2f), second.transform.position);
            Point(At(3.4f, 2f));
            Near(At(3.1f, 2f), second.transform.position);
            Assert.False(Invalid(second));
            Click();
            Assert.False(World.IsBuilding.Value);
            // The snap point that was used is hidden after placing.
            Assert.False(first.transform.Find("SnapPoint").gameObject.activeSelf);

            // With collision off, a box placed on the first one's spot is accepted, giving three
            // models.
            Host.ClickButton(Editor.CollisionSwitch);
            BuildableObject third = Pick(0);
            Point(At(2f, 2f));
            Assert.False(Invalid(third));
            Click();
            Assert.Equal(3, World.ObjectsInScene.Models.Count);
        }

        [Fact]
        public void CancelDestroysANewObjectAndPutsBackOnePlacedAgain()
        {
            OpenEditor();
            BuildableObject box = Place(At(-2f, 2f));
            BuildableObject fresh = Pick(0);
            // The fresh object is cancelled while it is still held. Unity's == null then holds
            // because it was destroyed.
            Point(Centre);
            Host.ClickButton(Editor.Cancel);
            Host.Frame();
            Assert.True(fresh == null);
            Assert.False(World.IsBuilding.Value || Editor.Cancel.gameObject.activeSelf);

            Select(box);
            // Place again lifts the existing box back into building mode.
            ClickMenu("placeAgainButton");
            Assert.True(World.IsPlacingExistingObject.Value && World.IsBuilding.Value);
            Point(At(5f, 5f));
            Near(At(5f, 5f), box.transform.position);
            // Escape cancels the move and puts the box back where it stood. It stays the only
            // model.
            Tap(Keyboard.current.escapeKey);
            Near(At(-2f, 2f), box.transform.position);
            Assert.False(World.IsBuilding.Value);
            Assert.Same(box, World.ObjectsInScene.Models.Single().BuildableObject);
        }

        [Fact]
        public void CancelPutsBackAnObjectPlacedAgainFromAnInvalidSpot()
        {
            OpenEditor();
            BuildableObject box = Place(At(-2f, 2f));
            Select(box);
            ClickMenu("placeAgainButton");
            // This spot is refused, so the cancel below starts from an invalid state.
            Point(At(-11f, 6.6f));
            Assert.True(Invalid(box));
            Tap(Keyboard.current.escapeKey);
            // Pointing elsewhere after the cancel shows the box is no longer held.
            Point(At(5f, 5f));
            Near(At(-2f, 2f), box.transform.position);
            Assert.False(Invalid(box) || World.IsBuilding.Value || box.GetComponentInChildren<BoxCollider>().isTrigger);
        }

        [Fact]
        public void AClickSelectsAnObjectWithItsMenuOnScreenAnotherClickOrAMoveKeyDropsItAndDeleteRemovesIt()
        {
            OpenEditor();
            // The ray through screen point (30, 400) is followed to where its y is 0. That gives
            // the ground point under the screen's left side.
            Ray left = Editor.Camera.ScreenPointToRay(new Vector3(30f, 400f));
            BuildableObject box = Place(left.GetPoint(-left.origin.y / left.direction.y));
            BuildableObject held = Pick(0);
            // A click on the piece while another object is held, or while the pointer is over UI,
            // does not select it.
            Select(box);
            Assert.False(IsSelected(box));
            Host.ClickButton(Editor.Cancel);
            Host.SetPointerOverUI(true);
            Select(box);
            Host.SetPointerOverUI(false);
            Assert.False(IsSelected(box));

            Select(box);
            Assert.True(IsSelected(box));
            Assert.Equal(100f, Menu.transform.position.x, 3);
            // While a piece is selected, the pack buttons take no click.
            Assert.False(Host.ClickButton(Editor.PackButtons.GetChild(0).GetComponent<Button>()));
            // A click on empty ground drops the selection and removes the menu. Pressing W, a move
            // key, does the same below.
            Point(Centre);
            Click();
            Assert.False(IsSelected(box));
            Assert.Null(Menu);
            Select(box);
            Tap(Keyboard.current.wKey);
            Assert.False(IsSelected(box));

            Select(box);
            ClickMenu("deleteButton");
            Host.Frame();
            // After a frame, the deleted box and the object cancelled earlier are both gone, and
            // no models remain.
            Assert.True(box == null && held == null);
            Assert.Null(Menu);
            Assert.Empty(World.ObjectsInScene.Models);
        }

        [Fact]
        public void WithNoKeyboardAnObjectIsPlacedSelectedAndDropped()
        {
            OpenEditor();
            // Only log lines written after this point are checked, so earlier output does not
            // count.
            int logged = Host.Log.Count;
            // With the keyboard detached, the editor's keyboard reads must not throw while
            // placing, selecting and dropping.
            Host.AttachKeyboard(false);
            BuildableObject box = Place(At(2f, 2f));
            Select(box);
            Assert.True(IsSelected(box));
            Point(Centre);
            Click();
            Assert.False(IsSelected(box) || World.IsBuilding.Value);
            Assert.DoesNotContain(Host.Log.Skip(logged), line => line.StartsWith("Exception"));
        }

        /// <summary>
        /// Each row names a gizmo button and the drag given to the engine gizmo. The loop edits the
        /// same box twice, ending first with Confirm and then with Cancel.
        /// </summary>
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
                // The whole transform is captured, so one check covers moving, turning and scaling
                // alike.
                var before = (box.transform.position, box.transform.rotation, box.transform.localScale);
                ClickMenu(button);
                Host.Frame();
                // In gizmo mode the menu closes, Confirm and Cancel show, and the focus camera
                // takes input again.
                Assert.True(Editor.Confirm.gameObject.activeSelf && Editor.Cancel.gameObject.activeSelf);
                Assert.Null(Menu);
                Assert.True(MonoSingleton<RTFocusCamera>.Get.Settings.CanProcessInput);
                // The editor must show exactly one engine gizmo to drag.
                Assert.True(Host.DragGizmo(Host.EngineGizmos.Single(), new Vector3(x, y, z)));
                var dragged = (box.transform.position, box.transform.rotation, box.transform.localScale);
                Assert.NotEqual(before, dragged);

                Host.ClickButton(end);
                Host.Frame();
                Assert.Empty(Host.EngineGizmos);
                Assert.False(World.IsAdvancedModeActive.Value || World.IsBuilding.Value || IsSelected(box));
                // Confirm keeps the dragged transform, while Cancel restores the one captured
                // before the edit.
                Assert.Equal(end == Editor.Confirm ? dragged : before, (box.transform.position, box.transform.rotation, box.transform.localScale));
            }
        }

        [Fact]
        public void TheCollisionSwitchRechecksTheLoadedObjectsAndMarksTheOverlappingOnes()
        {
            // Two boxes half a unit apart overlap, and a third stands 5 units away. All are saved
            // before the editor opens, so they come in as loaded models.
            Srv.BuildingDto Box(float x) => new Srv.BuildingDto("box", "basic", null, null, new Srv.Vector3(Centre.x + x, 0f, Centre.z), new Srv.Vector3(0f, 0f, 0f), new Srv.Vector3(1f, 1f, 1f));
            Store.SaveConstruction(new Srv.ConstructionDto(BlockId, new List<Srv.BuildingDto> { Box(0f), Box(0.5f), Box(5f) }));
            OpenEditor();
            BuildableObject[] loaded = World.ObjectsInScene.Models.Select(m => m.BuildableObject).ToArray();
            Assert.All(loaded, piece => Assert.Equal(Editor.LoadedModels, piece.transform.parent));
            // None of the loaded models is marked on load.
            Assert.DoesNotContain(loaded, Invalid);

            // Turning collision off and then on, with frames in between, checks the loaded objects
            // again. The overlapping pair gets marked, the far box does not, and no collider is
            // left as a trigger.
            Host.ClickButton(Editor.CollisionSwitch);
            Host.Frames(6);
            Host.ClickButton(Editor.CollisionSwitch);
            Host.Frames(6);
            Assert.True(World.IsCollisionEnabled.Value);
            Assert.Equal(new[] { true, true, false }, loaded.Select(Invalid));
            Assert.DoesNotContain(loaded.SelectMany(p => p.GetComponentsInChildren<BoxCollider>()), c => c.isTrigger);
        }

        [Fact]
        public void TheSliderSwitchFollowsItsVariable()
        {
            var holder = new GameObject("Switch");
            // The holder starts inactive so both fields are set before the component becomes
            // active.
            holder.SetActive(false);
            var slider = holder.AddComponent<Slider>();
            var variable = Host.CreateAsset<ScriptableObjects.BoolVariable>();
            // Host.Set returns its target, so the two private fields are set in one chain.
            Host.Set(Host.Set(holder.AddComponent<TorneZa.UI.UpdateSwitchWithBoolVariable>(), "switchSlider", slider), "boolVariable", variable);
            holder.SetActive(true);
            variable.SetValue(true);
            Assert.Equal(1f, slider.value);
        }

        [Fact]
        public void FileLoaderLoadsAPickedGlbAsTheOneUploadedModelOfTheBlock()
        {
            OpenEditor();
            LoadFile(GlbFile("first.glb"));
            GameObject first = Editor.FileLoader.Model;
            Assert.Same(Editor.LoadedModels, first.transform.parent);
            Near(Centre, first.transform.position);
            // The loaded model has a kinematic body, a box collider and a mesh.
            Assert.True(first.GetComponent<Rigidbody>().isKinematic && first.GetComponent<BoxCollider>() != null && first.GetComponentInChildren<MeshFilter>() != null);
            // Its uploaded-model record has no server data yet, because nothing has been uploaded.
            Assert.Null(World.ObjectsInScene.UploadedModels[first.GetComponent<BuildableObject>()].UploadedModelDto);
            Assert.Equal("first.glb", Editor.FileLoader.FileName);

            LoadFile(GlbFile("second.glb"));
            Host.Frame();
            // The second file replaces the first: the old model is destroyed by the next frame,
            // and only one uploaded model remains.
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
            // The total model size setting is lowered to 1 before the editor opens. Rows: no file
            // gives the select-a-file notice, while a large .glb and a .bin file both get the size
            // notice.
            OpenEditor(("UserAsset", "TotalModelSize", "1"));
            // Only the large row asks for a long node name, which makes its file bigger.
            if (file != null) LoadFile(GlbFile(file, file.StartsWith("large") ? 3000 : 4));
            Host.ClickButton(Editor.Upload);
            Host.Frames(5);
            Assert.True(Editor.Notification.gameObject.activeSelf);
            Assert.Equal(title, Editor.Notification.title);
            // No refused upload reaches the store.
            Assert.Empty(Assets);
        }

        [Fact]
        public void TheUploaderSendsTheModelInChunksWithProgress()
        {
            OpenEditor();
            // A node name of 600000 characters makes the file large. The progress event then
            // reports 0.5 and 1, one value per chunk sent.
            LoadFile(GlbFile("model.glb", 600000));
            var progress = new List<float>();
            World.UploadProgress.OnValueChanged += progress.Add;
            Host.ClickButton(Editor.Upload);
            Host.RunUntil(() => World.ObjectsInScene.UploadedModels.Values.Single().UploadedModelDto != null);
            Host.Frame();

            Srv.UserAssetDto stored = Assets.Single();
            // The stored bytes match the file exactly, and the uploaded model now carries the
            // stored asset's id.
            Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "model.glb")), Store.FileBytes(stored.UniqueId, "model.glb"));
            Assert.Equal(stored.UniqueId, World.ObjectsInScene.UploadedModels.Values.Single().UploadedModelDto.UniqueId);
            Assert.Equal(new[] { 0.5f, 1f }, progress);
            Assert.Null(Editor.Menus.GetComponentInChildren<Popup>());
            Assert.False(Editor.Notification.gameObject.activeSelf);
        }

        [Fact]
        public void SaveRefusesTooManyObjectsAndObjectsOutOfTheBlock()
        {
            // The building limit is set to 1, so the first save with two boxes is refused.
            OpenEditor(("Construction", "MaxBuildingLimit", "1"));
            Place(At(-3f, 0f));
            BuildableObject moved = Place(At(3f, 0f));
            Host.ClickButton(Editor.Save);
            Host.Frames(5);
            Assert.Equal("you exceed building count limit. 2/1.5", Editor.Notification.description);

            Select(moved);
            ClickMenu("advancedMoveButton");
            // Dragging one box 100 units along x takes it outside the block. The second save then
            // reports the out-of-bounds object.
            Host.DragGizmo(Host.EngineGizmos.Single(), new Vector3(100f, 0f, 0f));
            Host.ClickButton(Editor.Confirm);
            Host.ClickButton(Editor.Save);
            Host.Frames(5);
            Assert.Equal("There is one or more object which is out of block bounds.", Editor.Notification.description);
            Assert.Equal("TorneZa", SceneManager.GetActiveScene().name);
            // Neither refused save leaves the editor or stores a construction.
            Assert.Null(Store.GetConstruction(BlockId));
        }

        [Fact]
        public void SaveUploadsThePendingModelSavesTheConstructionAndTheCityAndTheEditorShowIt()
        {
            OpenEditor();
            // A box on the ground, a pack 1 piece on a raised surface and an uploaded .glb make
            // three buildings.
            Place(At(2f, -3f));
            Pick(1);
            Point(At(5f, 20.9f, 3f));
            Click();
            LoadFile(GlbFile("house.glb"));
            Host.ClickButton(Editor.Save);
            // Saving returns to the city. The wait ends once zone 1 is loaded and the bar is gone.
            Host.RunUntil(() => SceneManager.GetSceneByName("Zone1").isLoaded && !World.Progress.gameObject.activeSelf);

            string uniqueId = Assets.Single().UniqueId;
            List<Srv.BuildingDto> saved = Store.GetConstruction(BlockId).Buildings;
            // The saved order is box, sign, then the uploaded model, which is stored by its unique
            // id with no model or pack id.
            Assert.Equal(new (string, string, string)[] { ("box", "basic", null), ("sign", "signs", null), (null, null, uniqueId) }, saved.Select(b => (b.ModelId, b.PackageId, b.ModelUniqueId)));
            Near(At(2f, -3f), Position(saved[0]));
            BlockDetail block = UnityEngine.Object.FindObjectsOfType<BlockDetail>().Single(b => b.BlockId == BlockId);
            // The block's viewer is reloaded and waited on until it has three children and the
            // uploaded mesh.
            block.ConstructionViewer.Reload().Forget();
            Host.RunUntil(() => block.ConstructionViewer.transform.childCount == 3 && block.ConstructionViewer.GetComponentInChildren<MeshFilter>() != null);
            // The city's block and the editor's ground (at Centre, unturned) give every model one place in the block's frame.
            Assert.Equal(new[] { "Placeholder(Clone)", "Sign(Clone)" }, block.ConstructionViewer.transform.Cast<Transform>().Take(2).Select(t => t.name));
            // Zip pairs the saved buildings with the viewer's children by order.
            foreach ((Srv.BuildingDto building, Transform model) in saved.Zip(block.ConstructionViewer.transform.Cast<Transform>()))
            {
                Near(Position(building) - Centre, block.transform.InverseTransformPoint(model.position));
            }

            // Reopening the editor rebuilds the saved models at their saved positions, and the
            // uploaded model with its id and mesh.
            OpenFromTheLandList();
            Host.RunUntil(() => World.ObjectsInScene.UploadedModels.Count == 1);
            foreach ((Srv.BuildingDto building, TorneZa.Data.ModelToBuildableObjectMap model) in saved.Zip(World.ObjectsInScene.Models))
            {
                Near(Position(building), model.BuildableObject.transform.position);
            }
            Assert.Equal(uniqueId, World.ObjectsInScene.UploadedModels.Values.Single().UploadedModelDto.UniqueId);
            Assert.NotNull(World.ObjectsInScene.UploadedModels.Values.Single().ModelObject.GetComponentInChildren<MeshFilter>());
        }
    }
}
