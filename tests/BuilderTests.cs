/*
 * Drives the city's block builder from start to finish. StartCity grants alice blocks A1 and B1
 * and overrides server settings before signing in. OpenBuilder goes through the build menu's land
 * list to the builder button, after which the tests use library tabs, gizmos, drag handles, the
 * builder camera and file upload, then press G to save or E twice to leave. Results are read from
 * the scene through World, from saved data through Store, and from MessageBox. Frames are run
 * after inputs so the scene's handlers see them before any check.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DTO;
using Builder;
using City.Block;
using Core;
using RTG;
using StandIn;
using Ui;
using Ui.LandView;
using Ui.PauseMenu;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

namespace Tests
{
    public class BuilderTests : CityTest
    {
        /// <summary>
        /// Used both as the sign-in token and as the owner of the granted blocks, so Store lookups
        /// by Wallet find what the game saved.
        /// </summary>
        private const string Wallet = "alice";

        /// <summary>Signs in with the wallet that owns the granted blocks and waits for the city.</summary>
        private void StartCity(params (string type, string key, string value)[] settings)
        {
            Store.GrantBlock(Wallet, "A1");
            Store.GrantBlock(Wallet, "B1");
            foreach ((string type, string key, string value) in settings)
            {
                // Any existing setting with the same type and key is removed first, so the
                // override is the only value the game reads.
                Store.Data.Settings.RemoveAll(s => s.Type == type && s.Key == key);
                Store.Data.Settings.Add(new global::Server.SettingDto(type, key, value));
            }
            SignIn(Wallet);
        }

        /// <summary>Opens the build menu's land list, selects the block and presses its builder button.</summary>
        private BlockDetail OpenBuilder(string blockId)
        {
            World.MenuPopupManager.OpenClose(World.Hud, GameMenu.Build);
            LandList list = Object.FindObjectOfType<LandList>();
            // Selecting the block makes its builder button available, and a frame must pass before
            // it can be clicked.
            list.OnLandSelect(World.Blocks.GetBlockDto(blockId));
            Host.Frame();
            Assert.True(Host.ClickButton(list.transform.Find("builder").GetComponent<Button>()));
            // Build mode turns on asynchronously; the two extra frames let the builder finish
            // setting up before tests read the camera and gizmos.
            Host.RunUntil(() => World.BuildMode.activeSelf);
            Host.Frames(2);
            return World.Blocks.GetBlockDetail(blockId);
        }

        /// <summary>Turns the builder camera, which starts looking down at the block, level along the world's forward.</summary>
        private void LookLevel()
        {
            Transform camera = World.BuilderCamera.transform;
            // Feeds the camera's current yaw, negated, and its pitch as one look delta, so a
            // single action undoes the starting rotation.
            Host.PerformAction("CameraLook", new Vector2(-camera.eulerAngles.y, camera.eulerAngles.x));
        }

        private void Press(KeyControl key)
        {
            // Press and release each get their own frame, so a handler watching for the key going
            // down sees it exactly once.
            Host.Press(key);
            Host.Frame();
            Host.Release(key);
            Host.Frame();
        }

        [Fact]
        public void BuilderButtonSwitchesToBuildModeAndEPressedTwiceLeaves()
        {
            StartCity();
            BlockDetail block = OpenBuilder("B1");

            Assert.Equal(block.TeleportPosition.position, GameObject.Find("Player").transform.position);
            // While editing, the block's ConstructionViewer is hidden; it is shown again after
            // leaving.
            Assert.False(block.ConstructionViewer.gameObject.activeSelf);
            Transform camera = World.BuilderCamera.transform;
            // The camera starts offset by (2, 5, 2) from the block, looks at the block's position,
            // and is bounded by its BuilderCollider.
            Assert.Equal(block.transform.position + new Vector3(2f, 5f, 2f), camera.position);
            Near((block.transform.position - camera.position).normalized, camera.forward);
            Assert.Same(block.BuilderCollider, World.BuilderCamera.BlockBound);
            Assert.False(World.PlayMode.activeSelf);
            Assert.True(World.SceneManagement.IsInBuildMode && MonoSingleton<RTGApp>.Get.IsPluginActive);

            // The first E only shows a leave prompt; the second confirms and leaves without
            // saving, so Store has no construction for B1.
            Press(Keyboard.current.eKey);
            Assert.True(World.BuildMode.activeSelf);
            Assert.StartsWith("You are about to leave the editor", MessageBox.Instance.Text.text);
            Press(Keyboard.current.eKey);

            Assert.False(World.BuildMode.activeSelf);
            Assert.True(World.PlayMode.activeSelf && block.ConstructionViewer.gameObject.activeSelf);
            Assert.False(World.SceneManagement.IsInBuildMode || MonoSingleton<RTGApp>.Get.IsPluginActive);
            Assert.Null(Store.GetConstruction("B1"));
        }

        [Fact]
        public void LibraryHasATabPerPackAndPlacesTheChosenModelInTheBlock()
        {
            StartCity();
            BlockDetail block = OpenBuilder("B1");

            Tab[] tabs = World.LibraryTabs.Items.Keys.ToArray();
            Assert.Equal(new[] { "Basic", "Street", "Signs" }, tabs.Select(t => t.Label.text));
            // Counts only items whose icon has loaded: one in Basic, two in Street, one in Signs.
            Assert.Equal(new[] { 1, 2, 1 }, World.LibraryTabs.Items.Values.Select(v => v.GetComponent<ViewBox>().Items.Count(i => i.Icon.sprite != null)));
            Assert.True(tabs[0].Toggle.isOn && tabs[0].Content.activeSelf && !tabs[1].Content.activeSelf);

            // Picks Street's first model, the kiosk; choosing it leaves Street's content shown and
            // hides Basic's.
            GameObject kiosk = Place(1, 0);

            Assert.True(tabs[1].Content.activeSelf && !tabs[0].Content.activeSelf);
            // A placed model takes the block's rotation, lies within its BuilderCollider, and
            // becomes the selection of both the GizmoManager and the single engine gizmo.
            Assert.Equal(block.transform.eulerAngles, kiosk.transform.eulerAngles);
            Assert.True(block.BuilderCollider.IsInBounds(kiosk));
            Assert.Same(kiosk, World.GizmoManager.SelectedObject.gameObject);
            Assert.Same(kiosk, Host.EngineGizmos.Single().ObjectTransformGizmo.TargetObject);
        }

        [Fact]
        public void AClickSelectsAPlacedModelAndTheGizmoTypeFollowsTheToggles()
        {
            StartCity();
            OpenBuilder("A1");
            GameObject kiosk = Place(1, 0);
            GameObject bench = Place(1, 1);

            // Clicking a child mesh selects the placed root, and the X field shows its x rounded
            // to a whole number.
            Host.ClickObject(kiosk.transform.GetChild(0).gameObject);
            Assert.Same(kiosk, World.GizmoManager.SelectedObject.gameObject);
            Assert.Equal(kiosk.transform.position.x.ToString("0"), World.GizmoTransform.XPosition.text);
            // Neither a right click nor a left click while a gizmo is hovered changes the
            // selection; only after unhovering does a left click select the bench.
            Host.ClickObject(bench, PointerEventData.InputButton.Right);
            Host.HoverGizmo(Host.EngineGizmos.Single());
            Host.ClickObject(bench);
            Assert.Same(kiosk, World.GizmoManager.SelectedObject.gameObject);
            Host.UnhoverGizmo(Host.EngineGizmos.Single());
            Host.ClickObject(bench);
            Assert.Same(bench, World.GizmoManager.SelectedObject.gameObject);

            Host.ClickObject(World.GizmoSelection.RotationGizmoToggle.gameObject);
            // With the rotation toggle on, the engine gizmo's drag turns the bench to 90 degrees.
            Assert.True(Host.DragGizmo(Host.EngineGizmos.Single(), new Vector3(0f, 90f, 0f)));
            Assert.Equal(90f, bench.transform.eulerAngles.y, 3);
            // Holding HandGizmo hides the engine gizmo; cancelling it brings back the gizmo the
            // toggles chose, rotation and not move.
            Host.StartAction("HandGizmo");
            Assert.Empty(Host.EngineGizmos);
            Host.CancelAction("HandGizmo");
            Assert.True(World.GizmoSelection.RotationGizmoToggle.isOn);
            Assert.Null(Host.EngineGizmos.Single().MoveGizmo);
        }

        [Fact]
        public void GizmoDragsKeepTheModelInsideTheBlockAndResetPutsItBack()
        {
            StartCity();
            BlockDetail block = OpenBuilder("A1");
            LookLevel();
            GameObject kiosk = Place(1, 0);
            Camera camera = World.GizmoManager.BuilderCamera;
            Vector3 start = kiosk.transform.position;

            // The XZ handle follows the pointer on the model's plane, rounded to quarters; off the block it stays.
            DragHandle(World.MoveHandle, camera.WorldToScreenPoint(new Vector3(5.13f, start.y, start.z)));
            // 5.13 times 4 is 20.52, which rounds to 21, and 21 / 4 = 5.25; the drag to 14.6 is
            // past the block, so the kiosk stays at 5.25.
            Assert.Equal(new Vector3(5.25f, start.y, start.z), kiosk.transform.position);
            DragHandle(World.MoveHandle, camera.WorldToScreenPoint(new Vector3(14.6f, start.y, start.z)));
            Assert.Equal(new Vector3(5.25f, start.y, start.z), kiosk.transform.position);
            // The Y handle rounds to tenths and never goes below MinY.
            DragHandle(World.HeightHandle, camera.WorldToScreenPoint(new Vector3(5.25f, 3.13f, start.z)));
            // 3.13 rounded to tenths is 3.1.
            Assert.Equal(3.1f, kiosk.transform.position.y, 4);
            DragHandle(World.HeightHandle, camera.WorldToScreenPoint(new Vector3(5.25f, -5f, start.z)));
            // A drag to -5 stops at 0.3, so 0.3 is the lowest height allowed here.
            Assert.Equal(0.3f, kiosk.transform.position.y, 4);
            // The X field shows 5.25 as "5".
            Assert.Equal("5", World.GizmoTransform.XPosition.text);

            // A 24-pixel drag to the left doubles the x scale to 2; the 6000-pixel drag would go
            // out of range and is not applied, so the scale stays at 2.
            DragHandle(World.ScaleHandle, null, new Vector2(-24f, 0f));
            Assert.Equal(new Vector3(2f, 1f, 1f), kiosk.transform.localScale);
            DragHandle(World.ScaleHandle, null, new Vector2(-6000f, 0f));
            Assert.Equal(new Vector3(2f, 1f, 1f), kiosk.transform.localScale);
            // A 30.13-pixel drag gives 329.9 degrees, which is -30.1: the turn is rounded to
            // tenths and runs opposite to the drag.
            DragHandle(World.TurnHandle, null, new Vector2(30.13f, 0f));
            Assert.Equal(329.9f, kiosk.transform.eulerAngles.y, 3);
            // The scale field shows one decimal.
            Assert.Equal("2.0", World.GizmoTransform.XScale.text);

            // An RTG drag past the block is pulled back inside the restriction box.
            Host.ClickObject(World.GizmoSelection.MovementGizmoToggle.gameObject);
            Host.ClickObject(kiosk);
            Assert.True(Host.DragGizmo(Host.EngineGizmos.Single(), new Vector3(0f, 0f, 100f)));
            // The expected point is where the restriction box's ClosestPoint puts the spot 100
            // units along the kiosk's forward.
            Assert.Equal(block.BuilderColliderRestriction.ClosestPoint(kiosk.transform.position + kiosk.transform.forward * 100f), kiosk.transform.position);

            Host.ClickButton(World.ResetButton);
            // Reset puts the model at the block's position with unit scale and no rotation.
            Assert.Equal((block.transform.position, Vector3.one, Quaternion.identity), (kiosk.transform.position, kiosk.transform.localScale, kiosk.transform.rotation));
        }

        [Fact]
        public void AMoveHandleGrabbedOffTheModelsCentreMovesItByThePointersTravel()
        {
            StartCity();
            OpenBuilder("A1");
            LookLevel();
            GameObject kiosk = Place(1, 0);
            Vector3 start = kiosk.transform.position;

            DragHandle(World.MoveHandle, World.GizmoManager.BuilderCamera.WorldToScreenPoint(start + new Vector3(3f, 0f, 0f)), grab: new Vector3(1f, 0f, 0f));
            // Grabbing 1 unit right of centre and releasing at 3 units right moves the model by
            // the 2-unit difference, not onto the pointer.
            Assert.Equal(start + new Vector3(2f, 0f, 0f), kiosk.transform.position);
        }

        [Fact]
        public void BuilderCameraMovesLooksZoomsAndDragsInsideItsBound()
        {
            StartCity();
            OpenBuilder("A1");
            LookLevel();
            Transform camera = World.BuilderCamera.transform;

            Host.PerformAction("CameraMovement", new Vector2(0f, 1f));
            Host.Frames(10);
            Host.CancelAction("CameraMovement");
            // Ten frames of forward input from the level pose leave the camera at z = 3.
            Assert.Equal(3f, camera.position.z, 3);
            Host.PerformAction("CameraLook", new Vector2(90f, 0f));
            // A look of 90 turns yaw to 90 degrees; zooming by 100 with the pointer centred then
            // moves the camera to x = 4.
            Assert.Equal(90f, camera.eulerAngles.y, 3);
            Host.MoveMouse(new Vector2(Screen.width / 2f, Screen.height / 2f));
            Host.Frame();
            Host.PerformAction("CameraZoom", 100f);
            Assert.Equal(4f, camera.position.x, 3);
            // With the pointer over UI, the next zoom and drag must leave the camera where the
            // first zoom put it.
            Host.SetPointerOverUI(true);
            Host.Frame();
            Host.PerformAction("CameraZoom", 100f);
            Host.PerformAction("CameraDrag", new Vector2(50f, 0f));
            Near(new Vector3(4f, 5f, 4f), camera.position);

            // CameraSpeed raises the speed; movement is not cancelled before the next action, so
            // forward movement continues and ends at x = 15.25 at the camera's bound.
            Host.PerformAction("CameraSpeed");
            Host.PerformAction("CameraMovement", new Vector2(0f, 1f));
            Host.Frames(100);
            Assert.Equal(15.25f, camera.position.x, 3);
            // After looking down, the still-held movement descends until y = 2, the lowest height
            // the bound allows.
            Host.PerformAction("CameraLook", new Vector2(0f, -90f));
            Host.Frames(100);
            Assert.Equal(2f, camera.position.y, 3);
        }

        [Fact]
        public void GSavesTheDuplicatedAndDeletedModelsAndTheViewerShowsThem()
        {
            StartCity();
            BlockDetail block = OpenBuilder("A1");
            GameObject kiosk = Place(1, 0);
            Host.PerformAction("Duplicate");
            // Duplicate selects the new copy, which the clicks below show is a separate object.
            GameObject copy = World.GizmoManager.SelectedObject.gameObject;
            Host.ClickObject(kiosk);
            Host.ClickObject(copy);
            Assert.NotSame(kiosk, copy);
            Assert.Same(copy, World.GizmoManager.SelectedObject.gameObject);
            // The copy moves 6 back in z, so the saved positions differ by 6.
            Assert.True(Host.DragGizmo(Host.EngineGizmos.Single(), new Vector3(0f, 0f, -6f)));
            // A bench is placed and then deleted, leaving two built models.
            Place(1, 1);
            Host.PerformAction("Delete");
            Host.Frame();
            Assert.Equal(2, World.BuiltModels.childCount);

            Press(Keyboard.current.gKey);
            Host.RunUntil(() => !World.SceneManagement.IsInBuildMode);

            // Saved buildings follow the model order: the kiosk's z, then the copy's z minus 6.
            Assert.Equal(new[] { ("kiosk", kiosk.transform.position.z), ("kiosk", kiosk.transform.position.z - 6f) }, Store.GetConstruction("A1").Buildings.Select(b => (b.ModelId, b.Position.Z)));
            Assert.True(World.PlayMode.activeSelf && !World.BuildMode.activeSelf);
            // The viewer rebuilds from the saved data asynchronously, so the test waits for both
            // children.
            Host.RunUntil(() => block.ConstructionViewer.transform.childCount == 2);
            OpenBuilder("A1");
            // Reopening the builder recreates both saved models as selectable objects.
            Assert.Equal(2, World.BuiltModels.Cast<Transform>().Count(t => t.GetComponent<Builder.Gizmo.SelectableObject>() != null));
        }

        [Fact]
        public void PlacingAndDuplicatingAreRefusedAtTheLimitAndSavingOverItAndOutsideTheBlock()
        {
            // Two kiosks stored before the limit became one.
            var stored = new global::Server.BuildingDto("kiosk", "street", null, null, new(0f, 0.3f, 0f), new(0f, 0f, 0f), new(1f, 1f, 1f));
            Store.SaveConstruction(new global::Server.ConstructionDto("A1", new() { stored, stored }));
            // A limit of 1 makes the block, which already holds two kiosks, over the limit when
            // opened.
            StartCity(("Construction", "MaxBuildingLimit", "1"));
            OpenBuilder("A1");
            // Child 1 is the second stored kiosk; child 0, the first, is duplicated and later
            // deleted.
            GameObject kiosk = World.BuiltModels.GetChild(1).gameObject;
            // Placing is refused with a message and adds no model.
            Place(1, 1);
            Assert.Equal("You have used all the objects you are allowed to use.", MessageBox.Instance.Text.text);
            Host.ClickObject(World.BuiltModels.GetChild(0).gameObject);
            Host.PerformAction("Duplicate");
            // Duplicate is refused too, so there are still two models.
            Assert.Equal(2, Models().Count);

            Press(Keyboard.current.gKey);
            // Saving with 2 of 1 is refused, and the message gives the count and the limit.
            Assert.Equal("you exceed building count limit. 2/1", MessageBox.Instance.Text.text);
            // Deleting the first kiosk brings the count to the limit; scaling the other by 40
            // along x then puts it outside the block, so the next save is refused for crossing the
            // borders.
            Host.PerformAction("Delete");
            Host.ClickObject(kiosk);
            Host.ClickObject(World.GizmoSelection.ScaleGizmoToggle.gameObject);
            Host.DragGizmo(Host.EngineGizmos.Single(), new Vector3(40f, 0f, 0f));
            Press(Keyboard.current.gKey);
            Host.Frames(5);

            Assert.StartsWith("your building is out of your block borders.", MessageBox.Instance.Text.text);
            Assert.True(World.SceneManagement.IsInBuildMode);
            // Nothing was saved: build mode stays on and the store keeps the original two
            // buildings.
            Assert.Equal(2, Store.GetConstruction("A1").Buildings.Count);
        }

        [Theory]
        [InlineData("true", true)]
        [InlineData("false", false)]
        public void ModelPanelShowsOnlyWhenUploadsAreEnabled(string enable, bool shown)
        {
            StartCity(("UploadModel", "Enable", enable));
            OpenBuilder("A1");
            // Only the UploadModel Enable setting decides whether the model panel is active.
            Assert.Equal(shown, World.ModelPanel.gameObject.activeSelf);
        }

        [Fact]
        public void APickedGlbIsShownInTheBlockAndTheUploadButtonUploadsIt()
        {
            StartCity();
            BlockDetail block = OpenBuilder("A1");
            byte[] glb = PickGlb("model.glb");

            // The picked file becomes a model under UploadedModels at the block's position; its 2
            // x 2 x 1 collider matches the bounds of the generated triangles.
            GameObject model = World.FilePickAndLoad.Model;
            Assert.Same(World.UploadedModels, model.transform.parent);
            Assert.Equal(block.transform.position, model.transform.position);
            Near(new Vector3(2f, 2f, 1f), model.GetComponent<BoxCollider>().size);
            Assert.Equal(glb, World.FilePickAndLoad.ModelBytes);
            // Both the name and the extension are kept for the upload checks and the stored file
            // name.
            Assert.Equal(("model.glb", ".glb"), (World.FilePickAndLoad.FileName, World.FilePickAndLoad.FileExtension));

            // Upload stores the bytes under a new unique id and links the in-scene model to that
            // id through the builder's Models list.
            Host.ClickButton(World.FileUploader.GetComponent<Button>());
            Host.RunUntil(() => MessageBox.Instance.Text.text.StartsWith("Your model uploaded successfully"));

            var asset = Store.Assets(Wallet, new[] { "A1" }).Single();
            Assert.Equal(glb, Store.FileBytes(asset.UniqueId, "model.glb"));
            Assert.Equal(asset.UniqueId, Models().Single(m => m.GameObject == model).ModelUniqueId);

            // Saving afterwards refers to the same uploaded asset, and the stored bytes are
            // unchanged.
            Press(Keyboard.current.gKey);
            Host.RunUntil(() => !World.SceneManagement.IsInBuildMode);
            Assert.Equal(asset.UniqueId, Store.GetConstruction("A1").Buildings.Single().ModelUniqueId);
            Assert.Equal(glb, Store.FileBytes(asset.UniqueId, "model.glb"));
        }

        [Theory]
        [InlineData(null, "5000", "load a file first, then upload.")]
        [InlineData("model.glb", "500", "file size limit is 0 MB")]
        [InlineData("model.gltf", "5000", "your model file format not accepted")]
        public void TheUploadButtonRefusesNoFileATooLargeFileAndAnotherFormat(string file, string sizeKb, string message)
        {
            // TotalModelSize is in KB: 500 is below the file's size and is shown as 0 MB, so the
            // megabyte figure is rounded down; 5000 is large enough, so only the .gltf extension
            // fails.
            StartCity(("UserAsset", "TotalModelSize", sizeKb));
            OpenBuilder("A1");
            if (file != null) PickGlb(file);

            Host.ClickButton(World.FileUploader.GetComponent<Button>());
            Host.Frames(5);

            Assert.Equal(message, MessageBox.Instance.Text.text);
            Assert.Empty(Store.Assets(Wallet, new[] { "A1" }));
        }

        [Fact]
        public void SavingAModelToUploadUploadsItFirstAndTheCityLoadsItFromItsUrl()
        {
            StartCity();
            BlockDetail block = OpenBuilder("A1");
            byte[] glb = PickGlb("model.glb");

            // G with a picked but unuploaded model uploads it first and then saves a construction
            // that refers to it.
            Press(Keyboard.current.gKey);
            Host.RunUntil(() => !World.SceneManagement.IsInBuildMode);

            var asset = Store.Assets(Wallet, new[] { "A1" }).Single();
            Assert.Equal(glb, Store.FileBytes(asset.UniqueId, "model.glb"));
            Assert.Equal(asset.UniqueId, Store.GetConstruction("A1").Buildings.Single().ModelUniqueId);
            // The spinner text ends at 100% once the upload is done.
            Assert.Equal("100%", World.BuilderUI.GetComponentInChildren<SpinnerProgress>(true).GetComponentInChildren<TMPro.TextMeshProUGUI>(true).text);
            // The viewer loads the model from its url, giving one mesh.
            Host.RunUntil(() => block.ConstructionViewer.GetComponentsInChildren<MeshFilter>().Length == 1);

            OpenBuilder("A1");
            // After reopening, the model loads from its url; saving again keeps the single asset
            // instead of uploading another.
            Host.RunUntil(() => Models().Any(m => m.ModelUniqueId == asset.UniqueId && m.GameObject != null));
            Press(Keyboard.current.gKey);
            Host.RunUntil(() => !World.SceneManagement.IsInBuildMode);
            Assert.Equal(asset.UniqueId, Store.Assets(Wallet, new[] { "A1" }).Single().UniqueId);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ACopyOfAModelToUploadIsSavedWithItsFile(bool uploadButton)
        {
            StartCity();
            OpenBuilder("A1");
            PickGlb("model.glb");
            Host.ClickObject(World.FilePickAndLoad.Model);
            // The duplicate refers to the picked file; whether it is uploaded by the button first
            // or during the save, both buildings must end up with a ModelUrl.
            Host.PerformAction("Duplicate");
            if (uploadButton)
            {
                Host.ClickButton(World.FileUploader.GetComponent<Button>());
                Host.RunUntil(() => MessageBox.Instance.Text.text.StartsWith("Your model uploaded successfully"));
            }

            Press(Keyboard.current.gKey);
            Host.RunUntil(() => !World.SceneManagement.IsInBuildMode);
            Assert.Equal(2, Store.GetConstruction("A1").Buildings.Count(b => b.ModelUrl != null));
        }

        [Fact]
        public void SavingBeforeTheStoredUploadedModelHasLoadedKeepsIt()
        {
            StartCity();
            BlockDetail block = OpenBuilder("A1");
            PickGlb("model.glb");
            Press(Keyboard.current.gKey);
            Host.RunUntil(() => block.ConstructionViewer.GetComponentsInChildren<MeshFilter>().Length == 1);

            OpenBuilder("A1");
            // G is pressed right after reopening, before the stored model has loaded, and the
            // saved building must still keep its ModelUrl.
            Press(Keyboard.current.gKey);
            Host.RunUntil(() => !World.SceneManagement.IsInBuildMode);
            Assert.NotNull(Store.GetConstruction("A1").Buildings.Single().ModelUrl);
        }

        [Fact]
        public void AFilePickedBeforeLeavingTheBuilderIsNotUploadedOnComingBack()
        {
            StartCity();
            OpenBuilder("A1");
            PickGlb("model.glb");
            // Leaving with E twice discards the picked file, so after reopening the upload button
            // finds none.
            Press(Keyboard.current.eKey);
            Press(Keyboard.current.eKey);
            OpenBuilder("A1");

            Host.ClickButton(World.FileUploader.GetComponent<Button>());
            Host.Frames(5);
            Assert.Equal("load a file first, then upload.", MessageBox.Instance.Text.text);
            Assert.Empty(Store.Assets(Wallet, new[] { "A1" }));
        }

        /// <summary>
        /// Passes when the vectors are less than 1e-3 apart, which absorbs float error in camera
        /// and collider maths.
        /// </summary>
        private static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);

        /// <summary>Opens a library tab and chooses one of its models, with the pointer in the middle of the screen.</summary>
        private GameObject Place(int tab, int item)
        {
            // ElementAt depends on the dictionary listing tabs in the order whose labels the
            // library test checks.
            KeyValuePair<Tab, GameObject> page = World.LibraryTabs.Items.ElementAt(tab);
            // Clicks the tab only when it is off.
            if (!page.Key.Toggle.isOn) Host.ClickObject(page.Key.gameObject);
            Host.Frame();
            Host.MoveMouse(new Vector2(Screen.width / 2f, Screen.height / 2f));
            int before = World.BuiltModels.childCount;
            Host.ClickObject(page.Value.GetComponent<ViewBox>().Items[item].gameObject);
            Host.Frame();
            // The new model is the child at the old count; null means placing was refused.
            return World.BuiltModels.childCount > before ? World.BuiltModels.GetChild(before).gameObject : null;
        }

        /// <summary>Presses a handle with the pointer on it (grab away from its centre), moves the pointer to a screen point or drags it by a delta, lets a frame run and releases.</summary>
        private void DragHandle(GameObject handle, Vector3? screen, Vector2 delta = default, Vector3 grab = default)
        {
            // The pointer starts on the handle, shifted by grab, so a grab away from the centre is
            // recorded before the move.
            Host.MoveMouse(World.GizmoManager.BuilderCamera.WorldToScreenPoint(handle.transform.position + grab));
            Host.PointerDown(handle);
            // ClickPosition is started and then given the target screen point, or ClickDrag
            // supplies a pixel delta instead; one frame lets the handle apply the move before
            // release.
            Host.StartAction("ClickPosition");
            if (screen != null) Host.PerformAction("ClickPosition", new Vector2(screen.Value.x, screen.Value.y));
            if (delta != default) Host.PerformAction("ClickDrag", delta);
            Host.Frame();
            Host.CancelAction("ClickPosition");
            Host.PointerUp(handle);
        }

        /// <summary>
        /// Reads BuilderUI's private Models field by reflection; the result is that list object
        /// itself, not a copy.
        /// </summary>
        private List<BuildingDtoWithGameObject> Models() => (List<BuildingDtoWithGameObject>)typeof(BuilderUI).GetField("Models", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(World.BuilderUI);

        /// <summary>Writes a .glb of about 700 KB (a 2 x 2 x 1 heap of triangles) and picks it in the file dialog.</summary>
        private byte[] PickGlb(string name)
        {
            const int count = 45000;
            var positions = new float[count * 3];
            // Vertices cycle through x, y of (0,0), (2,0), (0,2) while z climbs from 0 to 1, so i
            // = 1 gives (2, 0, 1/44999) and the whole heap spans 2 x 2 x 1.
            for (int i = 0; i < count; i++)
            {
                (positions[i * 3], positions[i * 3 + 1], positions[i * 3 + 2]) = (i % 3 == 1 ? 2f : 0f, i % 3 == 2 ? 2f : 0f, (float)i / (count - 1));
            }
            byte[] bytes = Glb.Of(positions);
            // The file goes in a temp subfolder; CreateDirectory returns the existing folder when
            // it is already there.
            string path = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "builder-tests")).FullName, name);
            File.WriteAllBytes(path, bytes);
            // The next file dialog returns this path; after the pick button is pressed, the test
            // waits until the bytes have loaded.
            Host.NextFileDialog(path);
            Host.ClickButton(World.FilePickAndLoad.GetComponent<Button>());
            Host.RunUntil(() => World.FilePickAndLoad.ModelBytes != null);
            return bytes;
        }
    }
}
