/*
 * Keeps the shared ObjectsInScene list and moves models between it, the scene and the server.
 * Catalog models picked by the user are instantiated and passed to DragAndDrop through an event.
 * LoadModels rebuilds a saved construction from catalog packs, or from a remote glTF for entries
 * with no matching pack. SaveModels checks bounds and a count limit, uploads a pending user file,
 * writes every transform into a ConstructionDto, saves it and starts the city scene. Toggling the
 * collision switch re-evaluates overlaps among catalog models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using City.Construction;
using Cysharp.Threading.Tasks;
using TorneZa.Data;
using TorneZa.Objects;
using Main;
using Michsky.MUIP;
using RTG;
using ScriptableObjects;
using UnityEngine;
using Api;
using Belvevik.DTO;
using Belvevik.Dto;

namespace TorneZa
{
    using Utilities = Core.Utilities;

    public class TorneZaManager : MonoBehaviour
    {
        
        [SerializeField] private BuildableObjectEvent onObjectPlacementChanged;
        [SerializeField] private TorneZaModelEvent onModelSelected;
        [SerializeField] private BuildableObjectEvent dragAndDropObjectEvent;
        
        [SerializeField] private ObjectsInScene objectsInScene;
        [SerializeField] private TorneZaAssetDatabase assetDatabase;
        [SerializeField] private BoolVariable isCollisionEnabled;
        [SerializeField] private BoolVariable isPlacingExistingObject;
        [SerializeField] private GLTFastDeferAgent gLTFastDeferAgent;
        [SerializeField] private BuildableObjectReferences buildableObjectReferences;
        [SerializeField] private BuilderApi builderApi;
        [SerializeField] private ActionEvent onSaveClicked;
        [SerializeField] private BoolVariable showLoadingPopup;
        [SerializeField] private TorneZaData torneZaData;
        [SerializeField] private GameSceneManager gameSceneManager;
        [SerializeField] private Transform newModelsParent;
        [SerializeField] private Transform loadedModelsParent;
        [SerializeField] private NotificationManager notification;
        [SerializeField] private FileLoader fileLoader;
        [SerializeField] private SettingApi settings;
        [SerializeField] private UserAssetApi userAssetApi;
        [SerializeField] private FloatVariable progress;
        
        
        /// <summary>
        /// Holds the wrapped SaveModels delegate so OnDisable unsubscribes the same instance that
        /// OnEnable added.
        /// </summary>
        private Action SaveModelAction;
        
        private void Awake()
        {
            // Cleared in Awake, ahead of any Start, such as ModelLoader's, that loads models into
            // the list.
            objectsInScene.Clear();
        }

        private void OnEnable()
        {
            onModelSelected.OnEventRaised += OnModelSelected;
            // UniTask.Action turns the async method into a plain Action that starts it without
            // awaiting.
            SaveModelAction = UniTask.Action(SaveModels);
            onSaveClicked.OnEventRaised += SaveModelAction;
            isCollisionEnabled.OnValueChanged += CallHandleCollisionState;
        }

        private void OnDisable()
        {
            onModelSelected.OnEventRaised -= OnModelSelected;
            onSaveClicked.OnEventRaised -= SaveModelAction;
            isCollisionEnabled.OnValueChanged -= CallHandleCollisionState;
        }

        private void OnModelSelected(TorneZaModel model)
        {
            // A fresh model has no earlier transform, so DragAndDrop must not snapshot or restore
            // it.
            isPlacingExistingObject.SetValue(false);
            var newObject = Instantiate(model.BuildableModel, newModelsParent);
            // New models start with the block's rotation so they line up with the ground.
            newObject.transform.rotation = torneZaData.BlockRotation;
            ModelToBuildableObjectMap modelToBuildableObjectMap = new ModelToBuildableObjectMap(model, newObject);
            // DragAndDrop takes the object to carry; if the user cancels, DragAndDrop removes this
            // entry from objectsInScene again.
            dragAndDropObjectEvent.Raise(modelToBuildableObjectMap.BuildableObject);
            objectsInScene.Add(modelToBuildableObjectMap);
        }
        
        public async UniTask LoadModels(ConstructionDto constructionDto)
        {
            // A missing construction or building list loads nothing.
            if (constructionDto == null || constructionDto.Buildings == null) return;
            foreach (var buildingDto in constructionDto.Buildings)
            {
                // An entry whose PackageId matches no catalog pack is treated as a user upload and
                // loaded from ModelUrl; an entry with neither is skipped.
                var pack = Array.Find(assetDatabase.Packs, x => x.PackageId == buildingDto.PackageId);
                if (pack == null)
                {
                    if (buildingDto.ModelUrl != null)
                    {
                        // A null result from the glTF load skips the entry.
                        var modelFromRemote = await Utilities.LoadModelFromUrlGLTFast(loadedModelsParent, buildingDto, gLTFastDeferAgent);

                        if (modelFromRemote != null)
                        {
                            
                            modelFromRemote.layer = LayerMask.NameToLayer("BuilderModel");
                            modelFromRemote.transform.position = Utilities.ToUnityVector3(buildingDto.Position);
                            modelFromRemote.transform.rotation = Quaternion.Euler(Utilities.ToUnityVector3(buildingDto.Rotation));
                            modelFromRemote.transform.localScale = Utilities.ToUnityVector3(buildingDto.Scale);

                            // Adds a kinematic Rigidbody, a BuildableObject wired to the shared
                            // references, and a box collider fitted to the model.
                            modelFromRemote.AddComponent<Rigidbody>().isKinematic = true;
                            modelFromRemote.layer = LayerMask.NameToLayer("BuilderModel");
                            var buildableObject = modelFromRemote.AddComponent<BuildableObject>();
                            buildableObject.SetBuildableObjectReferences(buildableObjectReferences);
                            buildableObject.GetObjectsToHighlightWhenSelected();
                            Utilities.AddAndFitBoxCollider(modelFromRemote);

                            // Describes the remote asset by block id and unique id only; no
                            // FileName is set.
                            UserAssetDto userAssetDto = new UserAssetDto()
                            {
                                AssetType = AssetTypesDto.Model,
                                BlockId = torneZaData.EditingBlockDto.Id,
                                UniqueId = buildingDto.ModelUniqueId
                            };
                            
                            objectsInScene.AddUploadedModel(buildableObject, modelFromRemote, userAssetDto );
                        }
                    }
                    continue;
                }
                // A known pack with an unknown model id logs an error and skips the entry.
                var model = Array.Find(pack.Models, x => x.Id == buildingDto.ModelId);

                if (model == null)
                {
                    Debug.LogError("No model found with id " + buildingDto.ModelId);
                    continue;
                }
                // Catalog models get their saved position, Euler rotation and scale, the same
                // three values SaveModels writes.
                var newObject = Instantiate(model.BuildableModel, loadedModelsParent);
                newObject.transform.position = Utilities.ToUnityVector3(buildingDto.Position);
                newObject.transform.rotation = Quaternion.Euler(Utilities.ToUnityVector3(buildingDto.Rotation));
                newObject.transform.localScale = Utilities.ToUnityVector3(buildingDto.Scale);
                objectsInScene.Add(new ModelToBuildableObjectMap(model, newObject));
            }
        }

        public async UniTaskVoid SaveModels()
        {
            // Each early return below hides this popup again and shows a notification instead.
            showLoadingPopup.SetValue(true);
            
            //check bounds
            if (objectsInScene.Models.Any(x => !Utilities.IsInBounds(torneZaData.GroundObject.BuilderCollider, x.BuildableObject.gameObject)) )
            {
                // One catalog model outside the ground's BuilderCollider is enough to block the
                // whole save.
                showLoadingPopup.SetValue(false);
                        
                notification.Open();
                notification.title = "Cannot save";
                notification.description = "There is one or more object which is out of block bounds.";
                notification.UpdateUI();
                return;
            }
            
            
            //check bounds
            if (objectsInScene.UploadedModels.Values.Any(x => !Utilities.IsInBounds(torneZaData.GroundObject.BuilderCollider, x.ModelObject)) )
            {
                // The same bounds rule applied to uploaded models.
                showLoadingPopup.SetValue(false);
                        
                notification.Open();
                notification.title = "Cannot save";
                notification.description = "There is one or more object which is out of block bounds.";
                notification.UpdateUI();
                return;
            }


            // Example: with the default setting of 2000, up to 3000 models may be saved, counting
            // catalog and uploaded entries together.
            double maxBuildingCount = settings.GetSetting("Construction","MaxBuildingLimit", 2000) * 1.5;

            if (objectsInScene.Models.Count + objectsInScene.UploadedModels.Count > maxBuildingCount)
            {
                showLoadingPopup.SetValue(false);
                        
                notification.Open();
                notification.title = "Cannot save";
                notification.description = $"you exceed building count limit. {objectsInScene.Models.Count + objectsInScene.UploadedModels.Count}/{maxBuildingCount}";
                notification.UpdateUI();
                return;
            }

            // An uploaded entry without UploadedModelDto has not reached the server yet, so its
            // file is sent before the construction is built.
            bool isModelsIncomplete = objectsInScene.UploadedModels.Values.Any(x => x.UploadedModelDto == null);
            
            

            if (isModelsIncomplete)
            {
                
                // Saving stops when the upload reports failure.
                bool uploaded = await UploadFile();
                    if (!uploaded)
                    {
                        showLoadingPopup.SetValue(false);
                            
                        notification.Open();
                        notification.title = "Cannot save";
                        notification.description = "cannot upload your file due some problem, try again latter";
                        notification.UpdateUI();
                        return;
                    }

            }

            // Rebuilt from objectsInScene on every save.
            ConstructionDto constructionDto = new ConstructionDto();
            constructionDto.Buildings = new List<BuildingDto>();
            constructionDto.BlockId = torneZaData.EditingBlockDto.Id;
            
            foreach (ModelToBuildableObjectMap modelReference in objectsInScene.Models)
            {
                // Catalog entries are identified by ModelId and the package containing it;
                // rotations are saved as Euler angles, which LoadModels turns back into a
                // quaternion.
                constructionDto.Buildings.Add(new BuildingDto()
                {
                    ModelId = modelReference.Model.Id,
                    PackageId = assetDatabase.GetPackageIdOfModel(modelReference.Model.Id),
                    Position = Utilities.ToDTOVector3(modelReference.BuildableObject.transform.position),
                    Rotation = Utilities.ToDTOVector3(modelReference.BuildableObject.transform.eulerAngles),
                    Scale = Utilities.ToDTOVector3(modelReference.BuildableObject.transform.localScale),
                });
            }
            
            foreach (UploadedModelToGameObjectMap modelReference in objectsInScene.UploadedModels.Values)
            {
                //check if this object removed from scene
                if (modelReference.ModelObject == null)
                    continue;

                // Uploaded entries are identified only by the unique id of their uploaded asset.
                BuildingDto newAddedModel = new BuildingDto()
                {
                    ModelUniqueId = modelReference.UploadedModelDto.UniqueId,
                    Position = Utilities.ToDTOVector3(modelReference.ModelObject.transform.position),
                    Rotation = Utilities.ToDTOVector3(modelReference.ModelObject.transform.eulerAngles),
                    Scale = Utilities.ToDTOVector3(modelReference.ModelObject.transform.localScale),
                };
                
                constructionDto.Buildings.Add(newAddedModel);
            }
            
            // The scene switches to the city only after the save call has completed.
            await builderApi.SaveConstruction(constructionDto);
            Debug.Log("TorneZa construction saved");
            gameSceneManager.StartCity();
        }
        
        private async UniTask<bool> UploadFile()
        {

            // Rejects when no file bytes have been loaded.
            if (fileLoader.ModelBytes == null || fileLoader.ModelBytes.Length == 0)
            {
                notification.Open();
                notification.title = "Select a file";
                notification.description = "You have select a file to upload";
                notification.UpdateUI();
                return false;
            }
            
            // Sizes are compared in thousands of bytes. With the default 5000, a 6,000,000-byte
            // file gives 6000 and is rejected, and the message reports 5000 / 1000 = 5 MB.
            int maxFileSize = settings.GetSetting("UserAsset", "TotalModelSize", 5000);
            if (fileLoader.ModelBytes.Length / 1000 > maxFileSize)
            {
                notification.Open();
                notification.title = "File size limit";
                notification.description = $"file size limit is {maxFileSize / 1000} MB";
                notification.UpdateUI();
                return false;
            }

            // Only files whose extension contains .glb pass.
            if (!fileLoader.FileExtension.Contains(".glb"))
            {
                notification.Open();
                notification.title = "File size limit";
                notification.description = $"file size limit is {maxFileSize / 1000} MB";
                notification.UpdateUI();
                return false;
            }
            
            // Each upload gets a new GUID as its unique id.
            string modelUniqueId = Guid.NewGuid().ToString();
            UserAssetDto userAssetDto = new UserAssetDto()
            {
                AssetType = AssetTypesDto.Model,
                BlockId = torneZaData.EditingBlockDto.Id,
                FileName = fileLoader.FileName,
                UniqueId = modelUniqueId
            };
            // Upload progress is written into the progress variable; a null result counts as
            // failure.
            UserAssetDto uploadedAssetDto = await userAssetApi.RemoveAllAndUpload(userAssetDto, fileLoader.ModelBytes, progress.SetValue);

            if (uploadedAssetDto != null)
            {
                // Only the first UploadedModels entry receives the returned asset description.
                var mapping = objectsInScene.UploadedModels.First();
                mapping.Value.UploadedModelDto = uploadedAssetDto;
                return true;
            }

            notification.Open();
            notification.title = "Upload failed";
            notification.description = "Upload file failed. please try again latter.";
            notification.UpdateUI();

            return false;

        }
        
        /// <summary>
        /// Re-evaluates overlaps among catalog models; uploaded models are not touched.
        /// </summary>
        private async UniTask HandleCollisionState(bool value)
        {
            Debug.Log($"Collision state changed to {value}");
            
            //if collision got disabled simply restore the colliding models to their original material
            if (!value)
            {
                foreach (var modelReference in objectsInScene.Models)
                {
                    if (modelReference.BuildableObject.IsCollidingWithOtherObjects)
                    {
                        modelReference.BuildableObject.RestoreOriginalMaterials();
                    }
                }
            }
            
            //make their colliders trigger to evaluate their collision state
            foreach (var modelReference in objectsInScene.Models)
            {
                // Every catalog model is switched, not only those that were colliding.
                modelReference.BuildableObject.MakeCollidersTrigger();
            }
            
            //wait for 2 frames to let the physics engine handle the collisions
            await UniTask.DelayFrame(2);
            
            //check if any objects are colliding with each other
            foreach (var modelReference in objectsInScene.Models)
            {
                // Read only after the two-frame wait, so the flags reflect the trigger colliders.
                if (modelReference.BuildableObject.IsCollidingWithOtherObjects)
                {
                    Debug.Log("Colliding");
                    modelReference.BuildableObject.SetInvalidBuildMaterial();
                }
            }
            
            await UniTask.DelayFrame(2);

            //enable each of their original colliders
            foreach (var modelReference in objectsInScene.Models)
            {
                // Ends with every catalog model back on its original colliders.
                modelReference.BuildableObject.RestoreOriginalColliders();
            }
        }

        private void CallHandleCollisionState(bool value)
        {
            // The value-changed event needs a void method, so the async check is started
            // fire-and-forget.
            HandleCollisionState(value).Forget();
        }
    }
}
