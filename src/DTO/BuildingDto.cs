namespace Belvevik.DTO
{
    /// <summary>
    /// One placed model: a pack model (PackageId, ModelId) or an uploaded one (ModelUniqueId,
    /// ModelUrl). Rotation is in degrees.
    /// </summary>
    [System.Serializable]
    public class BuildingDto
    {
        public string ModelId { get; set; }
        public string PackageId { get; set; }
        public string ModelUrl { get; set; }
        public string ModelUniqueId { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Rotation { get; set; }
        public Vector3 Scale { get; set; }
    }
}
