/*
 * Asset grouping a package's id, display name, icon and model entries; TorneZaAssetDatabase scans
 * Models to map a model Id back to this PackageId.
 */
using UnityEngine;

namespace TorneZa.Data
{
    [CreateAssetMenu(fileName = "TorneZaModelPack", menuName = "Belvevik/TorneZa/TorneZaModelPack")]
    public class TorneZaModelPack : ScriptableObject
    {
        [SerializeField] private string packageId;
        [SerializeField] private string packageName;
        [SerializeField] private Sprite packageIcon;
        [SerializeField] private TorneZaModel[] models;
        
        public string PackageId => packageId;

        public string PackageName => packageName;

        public Sprite PackageIcon => packageIcon;

        public TorneZaModel[] Models => models;
    }
}
