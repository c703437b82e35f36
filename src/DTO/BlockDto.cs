namespace Belvevik.DTO
{
    /// <summary>
    /// One city block from Blocks.json; Rotation is in radians, Group maps to a zone.
    /// </summary>
    [System.Serializable]
    public class BlockDto
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public int Group { get; set; }
        public string Address { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Rotation { get; set; }
    }
}
