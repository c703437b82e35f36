 /*
  * Building data paired with its placed BuildableObject. It has helpers to copy fields in from a
  * plain BuildingDto or from the object's current transform values.
  */
 namespace DTO
{
    using TorneZa.Objects;
    using Belvevik.DTO;

    [System.Serializable]
    public class BuildingDtoWithBuildableObject: BuildingDto
    {
        public BuildableObject BuildableObject { get; set; }

        /// <summary>
        /// Copies only these seven fields from the given DTO.
        /// </summary>
        public void FillBuildingDto(BuildingDto buildingDto)
        {
            ModelId = buildingDto.ModelId;
            Position = buildingDto.Position;
            Rotation = buildingDto.Rotation;
            Scale = buildingDto.Scale;
            ModelUrl = buildingDto.ModelUrl;
            PackageId = buildingDto.PackageId;
            ModelUniqueId = buildingDto.ModelUniqueId;
        }

        public void FillBuildableObject(BuildableObject buildableObject)
        {
            this.BuildableObject = buildableObject;
            // The transform values come from the live object and replace any copied earlier from a
            // DTO.
            Position = buildableObject.Position;
            Rotation = buildableObject.Rotation;
            Scale = buildableObject.Scale;
        }
    }
}
