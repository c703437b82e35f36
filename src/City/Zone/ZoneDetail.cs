/*
 * Asset for one zone: its id plus the spawn position and Euler rotation that
 * TeleportManager.ToZone applies; Name derives from Id, so id 3 gives "Zone3".
 */
using Core;
using UnityEngine;
namespace City.Zone
{
    [CreateAssetMenu(fileName = "ZoneDetail", menuName = "Ultraverse/City/Zone/ZoneDetail")]
    public class ZoneDetail : BaseScriptableObject
    {
        [field: SerializeField] public int Id { get; private set; }
        [field: SerializeField] public Vector3 SpawnPosition { get; private set; }
        [field: SerializeField] public Vector3 SpawnRotation { get; private set; }
        public string Name => string.Format("Zone{0}", Id);
    }
}
