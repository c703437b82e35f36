/*
 * Asset for one pack of placeable models. Its name labels a builder tab, its id is stored on each
 * saved building, and Models lists what the pack offers.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Builder
{
    [CreateAssetMenu(fileName = "BuilderModelPack", menuName = "Ultraverse/Builder/BuilderModelPack")]
    public class BuilderModelPack : ScriptableObject
    {
        [field: SerializeField, FormerlySerializedAs("PackageId")] public string PackageId { get; private set; }
        [field: SerializeField, FormerlySerializedAs("PackageName")] public string PackageName { get; private set; }
        [field: SerializeField, FormerlySerializedAs("Models")] public BuilderModel[] Models { get; private set; }
    }
}
