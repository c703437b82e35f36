/*
 * Defines named spawn points as assets. Each has an id, a spawn position and Euler rotation, a
 * KeyCode and the ZoneDetail it belongs to. A pack asset looks them up by id or by key.
 * TeleportManager.ToSpecialPlace uses one of these assets to change zone and then place and turn
 * the player.
 */
using Core;
using System.Linq;
using UnityEngine;
namespace City.Zone
{
    [CreateAssetMenu(fileName = "SpecialPlace", menuName = "Ultraverse/City/Zone/SpecialPlace")]
    public class SpecialPlace : BaseScriptableObject
    {
        [field: SerializeField] public int Id { get; private set; }
        [field: SerializeField] public string Name { get; private set; }
        [field: SerializeField] public Vector3 SpawnPosition { get; private set; }
        [field: SerializeField] public Vector3 SpawnRotation { get; private set; }
        [field: SerializeField] public KeyCode Key { get; private set; }
        [field: SerializeField] public ZoneDetail ZoneDetail { get; private set; }
    }

    [CreateAssetMenu(fileName = "SpecialPlacePack", menuName = "Ultraverse/City/Zone/SpecialPlacePack")]
    public class SpecialPlacePack : BaseScriptableObject
    {
        [field: SerializeField] public SpecialPlace[] SpecialPlaces { get; private set; }

        public SpecialPlace GetSpecialPlaceById(int id)
        {
            // A linear search that returns the first match, or null when there is none; duplicate
            // ids resolve to the earlier array entry.
            return SpecialPlaces.FirstOrDefault(x => x.Id == id);
        }

        public SpecialPlace GetSpecialPlaceByKeyCode(KeyCode keyCode)
        {
            // The same first-match search by key, so two places sharing a key give the earlier
            // one.
            return SpecialPlaces.FirstOrDefault(x => x.Key == keyCode);
        }
    }
}
