/*
 * Holds the two preview materials that BuildableObject paints onto all its recorded renderers, one
 * to show a valid placement and one to show an invalid one.
 */
using UnityEngine;

namespace TorneZa.Data
{
    [CreateAssetMenu(fileName = "TorneZaMaterials", menuName = "Belvevik/TorneZa/BuildableObjectReferences")]
    public class BuildableObjectReferences : ScriptableObject
    {
        [SerializeField] private Material validBuildMaterial;
        [SerializeField] private Material invalidBuildMaterial;

        public Material ValidBuildMaterial => validBuildMaterial;
        
        public Material InvalidBuildMaterial => invalidBuildMaterial;
    }
}
