/*
 * Registers this object's CharacterController as the player on the TeleportManager asset in Awake,
 * so later teleport calls move this object.
 */
using UnityEngine;
namespace City.Zone
{
    [RequireComponent(typeof(CharacterController))]
    public class TeleportRegisterer : MonoBehaviour
    {
        [SerializeField] private TeleportManager teleportManager;
        private void Awake()
        {
            teleportManager.SetPlayer(GetComponent<CharacterController>());
        }
    }
}
