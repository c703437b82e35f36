/*
 * Holds the zone assets in array order; GetFirst gives the first entry, which is used as the
 * default zone, and GetZoneDetailById the first entry matching the id, each null when none.
 */
using System.Linq;
using Core;
using UnityEngine;

namespace City.Zone
{
    [CreateAssetMenu(fileName = "ZoneDetailPack", menuName = "Ultraverse/City/Zone/ZoneDetailPack")]
    public class ZoneDetailPack : BaseScriptableObject
    {
        [field: SerializeField] public ZoneDetail[] ZoneDetails { get; private set; }

        public ZoneDetail GetFirst()
        {
            return ZoneDetails.FirstOrDefault();
        }

        public ZoneDetail GetZoneDetailById(int id)
        {
            return ZoneDetails.FirstOrDefault(x => x.Id == id);
        }
    }
}
