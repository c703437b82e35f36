/*
 * Describes one user file tied to a block, with its asset kind, file name and unique id.
 */
using Belvevik.Dto;

namespace Belvevik.DTO
{
    [System.Serializable]
    public class UserAssetDto
    {
        public AssetTypesDto AssetType { get; set; }
        public string BlockId { get; set; }
        public string FileName { get; set; }
        public string UniqueId { get; set; }
    }
}
