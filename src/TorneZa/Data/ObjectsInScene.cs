/*
 * Keeps runtime bookkeeping of what has been placed. Catalog placements are held as
 * model-to-object pairs in a list, and uploaded models in a dictionary keyed by the placed
 * BuildableObject. Both collections are private and not serialized by Unity, so they exist only on
 * the loaded asset instance and are read through read-only views.
 */
using System.Collections.Generic;
using System.Linq;
using TorneZa.Objects;
using Belvevik.DTO;
using UnityEngine;

namespace TorneZa.Data
{
    [CreateAssetMenu(fileName = "TorneZaSceneModels", menuName = "Belvevik/TorneZa/ObjectsInScene")]
    public class ObjectsInScene : ScriptableObject
    {
        private readonly List<ModelToBuildableObjectMap> modelsInScene = new();
        private readonly Dictionary<BuildableObject, UploadedModelToGameObjectMap> uploadedModelsInScene = new();

        public IReadOnlyList<ModelToBuildableObjectMap> Models => modelsInScene;

        public IReadOnlyDictionary<BuildableObject, UploadedModelToGameObjectMap> UploadedModels => uploadedModelsInScene;

        /// <summary>
        /// Add keeps duplicates. Remove by map drops only the first entry that is the same
        /// instance, since ModelToBuildableObjectMap uses reference equality.
        /// </summary>
        public void Add(ModelToBuildableObjectMap buildingMap) => modelsInScene.Add(buildingMap);
        
        public void Remove(ModelToBuildableObjectMap buildingMap) => modelsInScene.Remove(buildingMap);

        /// <summary>
        /// Iterates a ToList snapshot because removing from the dictionary while enumerating it
        /// would throw. Each removed key's GameObject is destroyed, which Clear does not do.
        /// </summary>
        public void ClearUploadedModels()
        {
            foreach (KeyValuePair<BuildableObject, UploadedModelToGameObjectMap> pair in uploadedModelsInScene.ToList())
            {
                uploadedModelsInScene.Remove(pair.Key);
                
                // The key might be destroyed by the scene from restarting.
                if (pair.Key != null && pair.Key.gameObject != null)
                {
                    Destroy(pair.Key.gameObject);
                }
            }
        }
        
        /// <summary>
        /// Dictionary.Add throws if this BuildableObject already has an entry.
        /// </summary>
        public void AddUploadedModel(BuildableObject buildableObject, GameObject model, UserAssetDto uploadedModelDto)
        {
            uploadedModelsInScene.Add(buildableObject, new UploadedModelToGameObjectMap(model, uploadedModelDto));
        }
        
        /// <summary>
        /// Searches catalog placements first and returns on a match, so the uploaded dictionary is
        /// checked only when no list entry holds this object. No GameObject is destroyed here.
        /// </summary>
        public void Remove(BuildableObject buildableObject)
        {
            ModelToBuildableObjectMap buildingMap = modelsInScene.Find(x => x.BuildableObject == buildableObject);

            if (buildingMap != null)
            {
                modelsInScene.Remove(buildingMap);
                return;
            }

            if (uploadedModelsInScene.ContainsKey(buildableObject))
            {
                uploadedModelsInScene.Remove(buildableObject);
            }
        }
        
        public void Clear()
        {
            modelsInScene.Clear();
            uploadedModelsInScene.Clear();
        }
    }
}
