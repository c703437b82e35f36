using System.Collections.Generic;

namespace Belvevik.DTO
{
    /// <summary>
    /// Snapshot of the players in the zone, sent by the hub as GameUpdate.
    /// </summary>
    [System.Serializable]
    public class World
    {
        public List<PlayerInformation> PlayersInformation { get; set; }
    }
}
