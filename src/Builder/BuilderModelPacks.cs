using UnityEngine;

namespace Builder
{
    /// <summary>
    /// Editor-creatable asset that groups several model pack assets into one serialized array.
    /// </summary>
    [CreateAssetMenu(fileName = "BuilderModelPacks", menuName = "Ultraverse/Builder/BuilderModelPacks")]
    public class BuilderModelPacks : ScriptableObject
    {
        [field: SerializeField] public BuilderModelPack[] Packs { get; private set; }
    }
}
