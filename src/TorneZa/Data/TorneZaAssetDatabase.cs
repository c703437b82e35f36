/*
 * Maps a model back to the pack that contains it by scanning every pack's models in array order.
 */
using UnityEngine;

namespace TorneZa.Data
{
    public class TorneZaAssetDatabase : ScriptableObject
    {
        [SerializeField] private TorneZaModelPack[] packs;
        
        public TorneZaModelPack[] Packs => packs;
        
        /// <summary>
        /// Returns the PackageId of the first pack holding a model whose Id equals modelId
        /// (compared by string value), or null when no pack matches.
        /// </summary>
        public string GetPackageIdOfModel(string modelId)
        {
            foreach (TorneZaModelPack pack in packs)
            {
                foreach (TorneZaModel model in pack.Models)
                {
                    if (model.Id == modelId)
                    {
                        return pack.PackageId;
                    }
                }
            }

            return null;
        }
    }
}
