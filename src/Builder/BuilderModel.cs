/*
 * Serializable record of one placeable model: an id, a display name, a prefab and a lock flag. The
 * builder matches a saved building's ModelId against Id inside its pack and instantiates Model.
 * The properties are serialized through their backing fields under the names given.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Builder
{
    [Serializable]
    public struct BuilderModel 
    {
        [field: SerializeField, FormerlySerializedAs("Id")] public string Id { get; private set; }
        [field: SerializeField, FormerlySerializedAs("Name")] public string Name { get; private set; }
        [field: SerializeField, FormerlySerializedAs("Model")] public GameObject Model { get; private set; }
        [field: SerializeField, FormerlySerializedAs("IsLocked")] public bool IsLocked { get; private set; }

        /// <summary>
        /// The setters are private, so FillData is how code sets all four values in one call.
        /// </summary>
        public void FillData(string id, string name, GameObject model, bool isLocked)
        {
            Id = id;
            Name = name;
            Model = model;
            IsLocked = isLocked;
        }
    }
}
