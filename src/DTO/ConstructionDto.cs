using System.Collections.Generic;
using System.Text.Json;

namespace Belvevik.DTO
{
    [System.Serializable]
    public class ConstructionDto
    {
        public string BlockId { get; set; }
        public List<BuildingDto> Buildings { get; set; }

        /// <summary>
        /// The JSON of the content, so ConstructionViewer sees any change by comparing it with the
        /// name it stored last.
        /// </summary>
        public override string ToString() => JsonSerializer.Serialize(this);
    }
}
