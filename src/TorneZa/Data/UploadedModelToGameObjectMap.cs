/*
 * Pairs a scene GameObject with the user asset DTO for an uploaded model; the object is fixed at
 * construction while the DTO can be replaced.
 */
using Belvevik.DTO;
using UnityEngine;

namespace TorneZa.Data
{
    public class UploadedModelToGameObjectMap
    {
        public GameObject ModelObject { get; private set; }
        
        public UserAssetDto UploadedModelDto { get; set; }

        public UploadedModelToGameObjectMap(GameObject modelObject, UserAssetDto uploadedModelDto)
        {
            ModelObject = modelObject;
            UploadedModelDto = uploadedModelDto;
        }
    }
}
