/*
 * Loads construction models in the background through one queue shared by every caller. LoadModel
 * queues a parent transform and a construction, and the first call starts a single LoadModels loop
 * that runs until the application quits. The loop drains the queue, skips constructions outside
 * the current zone, and builds each building either from its glTF URL or from a prefab in the
 * model packs. It yields a frame after every few buildings and waits two seconds whenever the
 * queue is empty.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Cysharp.Threading.Tasks;
using GLTFast;
using UnityEngine;
using Utilities = Core.Utilities;

namespace City.Construction
{
    [CreateAssetMenu(fileName = "ConstructionsLoader", menuName = "Belvevik/City/Construction/ConstructionsLoader")]
    public class ConstructionsLoader : Core.BaseScriptableObject
    {
        /// <summary>
        /// Buildings allowed before the loop yields a frame; the count carries over from one
        /// construction to the next.
        /// </summary>
        [SerializeField] private int loadObjectPerFrameCount;
        [SerializeField] private GLTFastDeferAgent gLTFastDeferAgent;
        [SerializeField] private Builder.BuilderModelPacks builderModelPacks;
        [SerializeField] private Main.GameSceneManager gameSceneManager;
        [SerializeField] private Block.Blocks blocks;
        /// <summary>
        /// DTO scales are divided by this component by component: a scale of (200, 100, 50) with a
        /// divider of (100, 100, 100) becomes (2, 1, 0.5).
        /// </summary>
        [SerializeField] private Vector3 scaleDivider;

        private ConcurrentQueue<(Transform parent, Belvevik.DTO.ConstructionDto construction)> constructionDtos =
            new();

        private object lockObject = new();
        private bool isLoadModelTaskRunning;
        private int currentFrameLoadedObject;

        private void OnEnable()
        {
            constructionDtos.Clear();
            isLoadModelTaskRunning = false;
        }

        public void LoadModel(Transform parent, Belvevik.DTO.ConstructionDto constructionDto)
        {
            lock (lockObject)
            {
                // The lock keeps two callers from both starting a loop; the flag is cleared only
                // in OnEnable, so one loop serves all later calls.
                if (!isLoadModelTaskRunning)
                {
                    isLoadModelTaskRunning = true;
                    LoadModels().Forget();
                }
            }

            // The loop starts before the item is queued, so on the first call it finds the queue
            // empty and waits out its two-second delay before picking this item up.
            constructionDtos.Enqueue((parent, constructionDto));
        }

        private async UniTaskVoid LoadModels()
        {
            while (!Application.exitCancellationToken.IsCancellationRequested)
            {
                if (constructionDtos.TryDequeue(out var model))
                {
                    // A construction for another zone is dropped here, not put back in the queue.
                    if (gameSceneManager.CurrentZoneId !=
                        Utilities.GroupIdToZoneId(blocks.GetBlockDto(model.construction.BlockId).Group))
                    {
                        continue;
                    }

                    GameObject modelObject = null;
                    try
                    {
                        foreach (var building in model.construction.Buildings)
                        {
                            if (!string.IsNullOrEmpty(building.ModelUrl))
                            {
                                modelObject =
                                    await Utilities.LoadModelFromUrlGLTFast(model.parent, building,
                                        gLTFastDeferAgent);
                                // A failed glTF load skips the building without counting it toward
                                // the per-frame limit.
                                if (modelObject == null)
                                    continue;

                                modelObject.transform.localScale = FixScale(building.Scale);
                                Utilities.AddMeshColliders(modelObject);
                                Utilities.ChangeLayer(modelObject, LayerMask.NameToLayer("BuilderModel"));
                            }
                            else
                            {
                                modelObject = LoadModelFromPackages(model.parent, building);
                            }

                            currentFrameLoadedObject++;
                            // With a limit of 3, the counter reaches 4 on the fourth building,
                            // goes back to 0, and the loop waits for the next frame.
                            if (currentFrameLoadedObject > loadObjectPerFrameCount)
                            {
                                currentFrameLoadedObject = 0;
                                await UniTask.NextFrame();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Only the most recently created model is destroyed; buildings placed
                        // before it stay, and the rest of this construction is skipped.
                        if (modelObject != null)
                        {
                            Destroy(modelObject);
                        }

                        Debug.LogException(e);
                    }

                    modelObject = null;
                }
                else
                {
                    await UniTask.Delay(2000);
                }

                model = default;
            }
        }

        private GameObject LoadModelFromPackages(Transform parent, Belvevik.DTO.BuildingDto building)
        {
            // A null parent returns null without creating anything.
            if (parent == null)
                return null;

            var builderModelPack =
                builderModelPacks.Packs.FirstOrDefault(x => x.PackageId == building.PackageId);
            GameObject modelObject = null;

            if (builderModelPack != null)
            {
                modelObject =
                    Instantiate(
                        builderModelPack.Models.First(x => x.Id == building.ModelId).Model,
                        parent);

                try
                {
                    // Position and rotation are set in world space, while scale is relative to the
                    // parent.
                    modelObject.transform.position = Utilities.ToUnityVector3(building.Position);
                    modelObject.transform.localScale = FixScale(building.Scale);
                    modelObject.transform.rotation = Quaternion.Euler(Utilities.ToUnityVector3(building.Rotation));
                }
                catch (Exception e)
                {
                    Destroy(modelObject);
                    Debug.LogException(e);
                }
            }

            return modelObject;
        }

        private Vector3 FixScale(Belvevik.DTO.Vector3 scale)
        {
            return new Vector3(
                scale.X / scaleDivider.x,
                scale.Y / scaleDivider.y,
                scale.Z / scaleDivider.z
            );
        }
    }
}
