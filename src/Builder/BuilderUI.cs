/*
 * Drives the construction editor for one block. Start fills one tab per model pack with preview
 * icons. OnEnable rebuilds the block's stored layout, using pack prefabs or glTF files that load
 * asynchronously. Placing, duplicating and deleting keep the Models list in step with the scene
 * objects handed to the gizmo manager, under one object limit read from settings. Save waits for
 * pending loads, checks the limit and the block bounds, and uploads the picked file when any entry
 * still has the "must-upload" id. It then sends the layout and returns to play mode. G saves, and
 * two quick E presses leave without saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Api;
using City.Construction;
using Cysharp.Threading.Tasks;
using DTO;
using GLTFast;
using Ricimi;
using Ui;
using Belvevik.DTO;
using UnityEngine;
using UnityEngine.Serialization;
using City.Block;
using Builder.CompleteModel;
using City;
using Builder.Gizmo;
using Core;
using UnityEngine.InputSystem;

namespace Builder
{
    public class BuilderUI : MonoBehaviour
    {
        [SerializeField] private GameApi gameApi;
        [SerializeField] private BuilderApi builderApi;
        [SerializeField] private BuilderData builderData;
        [SerializeField] private Constructions constructions;
        [SerializeField] private Transform constructionParent;
        [SerializeField] private Transform modelsParent;
        [SerializeField] private SettingApi setting;
        [SerializeField] private GLTFastDeferAgent gLTFastDeferAgent;
        [SerializeField, FormerlySerializedAs("BotPanel")] private GameObject botPanel;
        [SerializeField, FormerlySerializedAs("Tabs")] private Tabs tabs;
        [SerializeField, FormerlySerializedAs("viewBoxPerfab")] private ViewBox viewBoxPrefab;
        [SerializeField] private Popup spinnerPopup;
        [SerializeField] private FilePickAndLoad filePickAndLoad;
        [SerializeField] private SettingApi settingApi;
        [SerializeField] private UserAssetApi userAssetApi;
        [SerializeField, FormerlySerializedAs("BuilderModels")] private BuilderModelPack[] builderModels;

        /// <summary>
        /// Set for the whole of Save. While it is set, G and E are ignored, so a second save or an
        /// exit cannot start in the middle of one.
        /// </summary>
        private bool isSaving;
        // Uploaded models of the stored layout still loading; Save waits for them.
        private int loadingModels;

        /// <summary>
        /// Holds one entry per placed scene object. Save copies each object's transform into its
        /// entry, and Delete and Duplicate find entries by GameObject reference.
        /// </summary>
        [SerializeField, FormerlySerializedAs("Models")] private List<BuildingDtoWithGameObject> Models = new();
        [SerializeField] private InputAction delete;
        [SerializeField] private InputAction duplicate;

        /// <summary>
        /// Time of the last unconfirmed E press. MinValue makes the first press always ask for
        /// confirmation.
        /// </summary>
        private DateTime firstExit = DateTime.MinValue;
        /// <summary>
        /// Spinner of the latest Save. It also gives UploadFile its progress component.
        /// </summary>
        private Popup lastSpinner;

        void OnEnable()
        {
            // Closes the spinner that a successful Save left open when it switched to play mode.
            if (lastSpinner != null)
                lastSpinner.Close();

            // The parent is moved onto the block. Saved positions are world positions assigned
            // directly below, so this offset does not shift them.
            constructionParent.transform.position = builderData.EditingBlockDetail.transform.position;

            duplicate.Enable();
            delete.Enable();

            // Each visit starts from an empty list and empty parents, then rebuilds everything
            // from the block's stored construction.
            isSaving = false;
            Models.Clear();
            ClearBuilderModelsParent();
            // Looked up by the zone and title of the edited block. When it is null, the block has
            // no stored construction and the editor stays empty.
            ConstructionDto constructionDto = constructions.GetConstructionDto(builderData.EditingBlockDetail.ZoneId, builderData.EditingBlockDetail.Title);
            foreach (Transform item in constructionParent.transform)
            {
                Destroy(item.gameObject);
            }

            if (constructionDto != null)
            {
                foreach (BuildingDto building in constructionDto.Buildings)
                {
                    // A building whose PackageId matches a known pack is rebuilt from that pack's
                    // prefab. Any other building is treated as an uploaded file.
                    BuilderModelPack buildingModelPack = builderModels.FirstOrDefault(x => x.PackageId == building.PackageId);
                    if (buildingModelPack != null)
                    {
                        // The model id must exist in the matched pack, because First throws
                        // otherwise.
                        BuilderModel buildingModel = buildingModelPack.Models.First(x => x.Id == building.ModelId);
                        GameObject model = Instantiate(buildingModel.Model, constructionParent);
                        model.transform.position = Utilities.ToUnityVector3(building.Position);
                        model.transform.localScale = Utilities.ToUnityVector3(building.Scale);
                        // Stored rotation is Euler angles in degrees, matching what Save writes
                        // from eulerAngles.
                        model.transform.rotation = Quaternion.Euler(Utilities.ToUnityVector3(building.Rotation));
                        // Each rebuilt object gets the block's restriction collider through
                        // GizmoRestriction, the same as newly placed objects.
                        model.AddComponent<GizmoRestriction>().SetCollider(builderData.EditingBlockDetail.BuilderColliderRestriction);

                        SceneManagement.Instance?.GizmoManager.ObjectAdded(model);

                        Models.Add(new BuildingDtoWithGameObject()
                        {
                            GameObject = model,
                            ModelId = building.ModelId,
                            PackageId = building.PackageId,
                        });
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(building.ModelUrl))
                        {

                            // The counter goes up before the load starts and comes down first
                            // thing in the continuation, even when the load returns null. This
                            // keeps Save's wait from stalling on a failed load.
                            loadingModels++;
                            Utilities.LoadModelFromUrlGLTFast(modelsParent, building, gLTFastDeferAgent).ContinueWith((GameObject model) =>
                            {
                                loadingModels--;
                                if (model == null)
                                {
                                    return;
                                }

                                model.transform.position = Utilities.ToUnityVector3(building.Position);
                                model.transform.localScale = Utilities.ToUnityVector3(building.Scale);
                                model.transform.rotation = Quaternion.Euler(Utilities.ToUnityVector3(building.Rotation));
                                // Loaded files get a fitted box collider, while pack prefabs are
                                // used as they are.
                                Utilities.AddAndFitBoxCollider(model);
                                model.AddComponent<GizmoRestriction>().SetCollider(builderData.EditingBlockDetail.BuilderColliderRestriction);

                                // Passing the stored unique id keeps the object's rotation and
                                // marks the file as already uploaded.
                                AddModel(model, building.ModelUniqueId);

                                filePickAndLoad.Model = model;
                            }).Forget();
                        }
                    }
                }
            }
        }

        void OnDisable()
        {
            // With the actions disabled, delete and duplicate fire only while the editor is
            // enabled.
            duplicate.Disable();
            delete.Disable();
        }

        private void Start()
        {
            // Sets a transparent background for the preview icons made below.
            RuntimePreviewGenerator.BackgroundColor = new Color(0, 0, 0, 0);

            foreach (BuilderModelPack buildingModelPack in builderModels)
            {
                // Makes one hidden view box per pack and registers it as a tab named after the
                // pack.
                ViewBox viewBox = Instantiate(viewBoxPrefab, botPanel.transform);
                viewBox.OnSelectionChanged.AddListener(ModelSelected);
                viewBox.gameObject.SetActive(false);
                tabs.AddTab(buildingModelPack.PackageName, viewBox.transform.gameObject);

                foreach (BuilderModel model in buildingModelPack.Models)
                {
                    // A temporary instance is photographed for the icon and then destroyed. The
                    // view box keeps the prefab itself for later placement.
                    GameObject modelObject = Instantiate(model.Model);
                    viewBox.AddItem(model.Id, buildingModelPack.PackageId, model.Model, false, TakeImageFromObject(modelObject.transform));
                    GameObject.Destroy(modelObject);
                }
            }

            // The first tab starts open and toggled on. With no packs, nothing is shown.
            if (tabs.Items.Count > 0)
            {
                KeyValuePair<Tab, GameObject> firstTab = tabs.Items.First();
                firstTab.Value.SetActive(true);
                firstTab.Key.Toggle.isOn = true;
            }

            // Subscribed once here. OnEnable and OnDisable only switch the actions on and off.
            delete.performed += context => Delete();
            duplicate.performed += context => Duplicate();
        }

        private void Update()
        {
            // G starts a save unless one is running. While saving, the return also skips the E
            // check for this frame.
            if (Keyboard.current != null && Keyboard.current.gKey.wasPressedThisFrame)
            {
                if (isSaving) return;
                Save().Forget();
            }

            if (Keyboard.current != null && Keyboard.current.eKey.wasPressedThisFrame)
            {
                if (isSaving) return;
                // Leaving needs two E presses within 3 seconds. Presses at 10.0 s and 11.5 s exit.
                // Presses at 10.0 s and 14.0 s each only show the warning.
                if ((DateTime.Now - firstExit).TotalSeconds > 3)
                {
                    MessageBox.Instance.Show("You are about to leave the editor without saving. Press <E> if you are sure.", 3);
                    firstExit = DateTime.Now;
                    return;
                }

                // Leaving discards the scene objects without calling Save.
                ClearBuilderModelsParent();
                SceneManagement.Instance?.SwitchToPlayMode();
            }
        }

        private Sprite TakeImageFromObject(Transform gameObjectTransform)
        {
            // Renders a 64x64 preview of the object and wraps it in a sprite with a centred pivot.
            Texture2D tex = RuntimePreviewGenerator.GenerateModelPreview(gameObjectTransform, 64, 64, false, true);
            return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        }

        private void ModelSelected(ViewBoxItem item)
        {
            // The limit comes from settings and defaults to 2000. The >= check lets the list reach
            // exactly the limit and no further.
            int buildingLimit = settingApi.GetSetting("Construction", "MaxBuildingLimit", 2000);
            if (Models.Count >= buildingLimit)
            {
                MessageBox.Instance.Show("You have used all the objects you are allowed to use.", 2);
                return;
            }

            GameObject modelObject = Instantiate(item.Model, constructionParent);
            modelObject.AddComponent<GizmoRestriction>().SetCollider(builderData.EditingBlockDetail.BuilderColliderRestriction);
            // New objects take the block's rotation, then go to the gizmo manager, which starts
            // dragging them.
            modelObject.transform.rotation = builderData.EditingBlockDetail.transform.rotation;
            Models.Add(new BuildingDtoWithGameObject()
            {
                ModelId = item.Id,
                PackageId = item.PackageId,
                GameObject = modelObject
            });

            SceneManagement.Instance?.GizmoManager.ObjectAdded(modelObject);
            SceneManagement.Instance?.GizmoManager.DragObject(modelObject);
        }

        /// <summary>
        /// Registers an object that came from a file rather than a pack. The default "must-upload"
        /// id marks it for upload on the next Save, while stored layouts pass their real id.
        /// </summary>
        public void AddModel(GameObject model, string modelUniqueId = "must-upload")
        {
            // A model already in the list only takes the new id, so it is never listed twice; its
            // copies hold the same file under the same id and take the new id too.
            BuildingDtoWithGameObject listed = Models.FirstOrDefault(x => x.GameObject == model);
            if (listed != null)
            {
                string heldId = listed.ModelUniqueId;
                foreach (BuildingDtoWithGameObject held in Models.Where(x => x.ModelUniqueId == heldId))
                {
                    held.ModelUniqueId = modelUniqueId;
                }
                return;
            }

            int buildingLimit = settingApi.GetSetting("Construction", "MaxBuildingLimit", 2000);
            if (Models.Count >= buildingLimit)
            {
                MessageBox.Instance.Show("You have used all the objects you are allowed to use.", 2);
                return;
            }

            // Only fresh files are turned to the block's rotation. Stored ones keep the rotation
            // OnEnable already gave them.
            if (modelUniqueId == "must-upload") model.transform.rotation = builderData.EditingBlockDetail.transform.rotation;

            Models.Add(new BuildingDtoWithGameObject()
            {
                GameObject = model,
                ModelUniqueId = modelUniqueId,
            });

            SceneManagement.Instance?.GizmoManager.ObjectAdded(model);
        }

        public void Delete()
        {
            // Removes the list entry of the gizmo's selected object, then lets the gizmo manager
            // delete the object itself. Without a selection nothing happens.
            if (SceneManagement.Instance?.GizmoManager.SelectedObject == null) return;

            Models.Remove(Models.First(x => x.GameObject == SceneManagement.Instance?.GizmoManager.SelectedObject.gameObject));
            SceneManagement.Instance?.GizmoManager.Delete();
        }

        public void Delete(GameObject gameObject)
        {
            // Makes the given object the selection first, so the same list-and-gizmo path as
            // Delete() applies. Objects without SelectableObject are ignored.
            if (!gameObject.TryGetComponent<SelectableObject>(out SelectableObject selectableObject))
            {
                return;
            }

            SceneManagement.Instance.GizmoManager.SelectedObject = selectableObject;
            Models.Remove(Models.First(x => x.GameObject == SceneManagement.Instance?.GizmoManager.SelectedObject.gameObject));
            SceneManagement.Instance?.GizmoManager.Delete();
        }

        /// <summary>
        /// The copy takes the model, pack and unique ids, so a copy of an uploaded file is saved
        /// with that file. Same object limit as placing.
        /// </summary>
        public void Duplicate()
        {
            if (SceneManagement.Instance?.GizmoManager.SelectedObject == null) return;
            int buildingLimit = settingApi.GetSetting("Construction", "MaxBuildingLimit", 2000);
            if (Models.Count >= buildingLimit)
            {
                MessageBox.Instance.Show("You have used all the objects you are allowed to use.", 2);
                return;
            }

            // The clone goes under the original's parent. The original is still selected here, and
            // the entry lookup on the next line depends on that.
            GameObject newGameObject = Instantiate(SceneManagement.Instance?.GizmoManager.SelectedObject.gameObject, SceneManagement.Instance?.GizmoManager.SelectedObject.transform.parent);
            BuildingDtoWithGameObject oldModel = Models.First(x => x.GameObject == SceneManagement.Instance?.GizmoManager.SelectedObject.gameObject);
            Models.Add(new BuildingDtoWithGameObject()
            {
                ModelId = oldModel.ModelId,
                PackageId = oldModel.PackageId,
                ModelUniqueId = oldModel.ModelUniqueId,
                GameObject = newGameObject.gameObject
            });
            SceneManagement.Instance?.GizmoManager.ObjectAdded(newGameObject);
            // Selection moves to the copy only after its entry exists.
            SceneManagement.Instance?.GizmoManager.SelectObject(newGameObject.GetComponent<SelectableObject>());
        }

        public async UniTask Save()
        {
            isSaving = true;

            lastSpinner = Instantiate(spinnerPopup, this.transform);
            lastSpinner.Open();
            // Waits until every stored uploaded model has loaded, so none is missing from the
            // saved list.
            await UniTask.WaitUntil(() => loadingModels == 0);

            int buildingLimit = settingApi.GetSetting("Construction", "MaxBuildingLimit", 2000);
            // This check uses >, unlike the >= used when adding, so a list at exactly the limit
            // (for example 2000 of 2000) still saves.
            if (Models.Count > buildingLimit)
            {
                MessageBox.Instance.Show($"you exceed building count limit. {Models.Count}/{buildingLimit}", 5);
                isSaving = false;
                lastSpinner.Close();
                return;
            }

            ConstructionDto construction = new ConstructionDto()
            {
                BlockId = builderData.EditingBlockDto.Title
            };

            List<BuildingDto> buildings = new List<BuildingDto>();
            bool exceedBlockBounds = false;
            foreach (BuildingDtoWithGameObject model in Models)
            {
                // Transforms are read at save time: world position, Euler angles in degrees, and
                // local scale.
                model.Position = model.GameObject.transform.position.ToDTOVector3();
                model.Rotation = model.GameObject.transform.rotation.eulerAngles.ToDTOVector3();
                model.Scale = model.GameObject.transform.localScale.ToDTOVector3();
                buildings.Add(model);
                // With |=, a single out-of-bounds object is enough to block the save, and every
                // object is still checked.
                exceedBlockBounds |= !Utilities.IsInBounds(builderData.EditingBlockDetail.BuilderCollider, model.GameObject);
            }

            if (exceedBlockBounds)
            {
                MessageBox.Instance.Show($"your building is out of your block borders. fix them and save again!", 5);
                isSaving = false;
                lastSpinner.Close();
                return;
            }

            // Every "must-upload" entry holds the one picked file (copies included) and gets the
            // new id; the upload then replaces all files for this block.
            bool uploadNotDone = Models.Any(x => x.ModelUniqueId == "must-upload");
            // The upload runs only when a "must-upload" id exists. If it fails, Save stops before
            // anything is sent.
            if (uploadNotDone) uploadNotDone = !await UploadFile();
            if (uploadNotDone)
            {
                isSaving = false;
                MessageBox.Instance.Show("cannot upload your file due some problem, try again latter", 5);
                lastSpinner.Close();
                return;
            }

            construction.Buildings = buildings;
            string response = await builderApi.SaveConstruction(construction);
            // Success is judged by the word "successfully" appearing in the response text.
            if (response.Contains("successfully"))
            {
                Debug.Log(response);

                // Block data is resynced and the viewer reloaded in the background. The mode
                // switch below does not wait for it.
                constructions.SyncBlockData(builderData.EditingBlockDetail.ZoneId.Value, builderData.EditingBlockDetail.BlockId)
                    .ContinueWith(builderData.EditingBlockDetail.ConstructionViewer.Reload)
                    .Forget();

                ClearBuilderModelsParent();
                SceneManagement.Instance?.SwitchToPlayMode();
            }
            else
            {
                // On a server failure the editor stays open with every object in place for another
                // try.
                MessageBox.Instance.Show("Sorry, your construction not saved, duo to server error.", 2);
                lastSpinner.Close();
            }

            isSaving = false;
        }

        private async UniTask<bool> UploadFile()
        {
            // Requires bytes from the file picker; empty or missing bytes stop the upload.
            if (filePickAndLoad.ModelBytes == null || filePickAndLoad.ModelBytes.Length == 0)
            {
                MessageBox.Instance.Show("load a file first, then upload.", 2);
                return false;
            }

            int maxFileSizeKb = setting.GetSetting<int>("UserAsset", "TotalModelSize", 5000);
            // Bytes are divided by 1000 with integer division and compared in KB. With the default
            // 5000, a 5,000,999-byte file passes and a 5,001,000-byte file fails. The message
            // shows 5000 / 1000 = 5 MB.
            if (filePickAndLoad.ModelBytes.Length / 1000 > maxFileSizeKb)
            {
                MessageBox.Instance.Show($"file size limit is {maxFileSizeKb / 1000} MB", 5);
                return false;
            }

            // Only files whose extension contains ".glb" are uploaded.
            if (!filePickAndLoad.FileExtension.Contains(".glb"))
            {
                MessageBox.Instance.Show($"your model file format not accepted", 5);
                return false;
            }

            SpinnerProgress spinnerProgress = lastSpinner.GetComponent<SpinnerProgress>();
            // One new id per upload. It is written to every "must-upload" entry when the upload
            // returns a status.
            string uniqueId = Guid.NewGuid().ToString();
            try
            {
                // Replaces all model files of the block and reports progress to the spinner.
                UserAssetDto uploadStatus = await userAssetApi.RemoveAllAndUpload(new UserAssetDto()
                {
                    AssetType = Belvevik.Dto.AssetTypesDto.Model,
                    BlockId = builderData.EditingBlockDto.Title,
                    FileName = filePickAndLoad.FileName,
                    UniqueId = uniqueId,
                }, filePickAndLoad.ModelBytes, spinnerProgress.UpdateProgress);

                if (uploadStatus != null)
                {
                    foreach (BuildingDtoWithGameObject model in Models.Where(x => x.ModelUniqueId == "must-upload"))
                    {
                        model.ModelUniqueId = uniqueId;
                    }
                    return true;
                }
                else MessageBox.Instance.Show("Upload failed. please try again latter.", 5);
            }
            catch (Exception e)
            {
                // Exceptions are logged and reach Save as a failed upload.
                Debug.LogException(e);
            }

            return false;
        }

        private void ClearBuilderModelsParent()
        {
            // Destroy takes effect at the end of the frame, so the child count stays fixed and
            // indexing by position visits every child.
            for (int index = 0; index < constructionParent.childCount; index++)
            {
                Destroy(constructionParent.GetChild(index).gameObject);
            }

            for (int index = 0; index < modelsParent.childCount; index++)
            {
                Destroy(modelsParent.GetChild(index).gameObject);
            }
        }
    }
}
