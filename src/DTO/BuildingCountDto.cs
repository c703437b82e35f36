/*
 * Pairs a block id with the number of buildings on that block.
 */
namespace Belvevik.DTO
{
    [System.Serializable]
    public class BuildingCountDto
    {
        public string BlockId { get; set; }
        public int BuildingsCount { get; set; }
    }
}
