/*
 * Moves the player's CharacterController between zones, special places and blocks. A player must
 * first be registered through SetPlayer, which TeleportRegisterer does in Awake. Each move awaits
 * GameSceneManager.ChangeZone and then sets the position, plus either a rotation or a look-at
 * target. Null targets return early, except in ToBlock.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using Main;
using UnityEngine;
using City.Block;
using Core;

namespace City.Zone
{
    [CreateAssetMenu(fileName = "TeleportManager", menuName = "Ultraverse/City/Zone/TeleportManager")]
    public class TeleportManager : ScriptableObject
    {
        [SerializeField] private GameSceneManager gameSceneManager;
        [SerializeField] private ZoneDetailPack zoneDetailPack;
        [SerializeField] private Blocks blocks;
        /// <summary>
        /// Not serialized, so it stays empty until SetPlayer runs at runtime.
        /// </summary>
        private CharacterController player;
        public void SetPlayer(CharacterController player)
        {
            this.player = player;
        }

        public async UniTask ToSpecialPlace(SpecialPlace specialPlace)
        {
            if (specialPlace == null) return;
            // ChangeZone may return null; it is replaced by a completed task so that the
            // positioning still runs.
            await (gameSceneManager.ChangeZone(specialPlace.ZoneDetail.Id) ?? UniTask.CompletedTask);
            ChangePosition(specialPlace.SpawnPosition);
            ChangeRotation(specialPlace.SpawnRotation);
        }

        public UniTask ToDefaultZone()
        {
            return ToZone(zoneDetailPack.GetFirst());
        }

        public UniTask ToZone(int zoneId)
        {
            // An unknown zone id yields null, which the overload below ignores.
            return ToZone(zoneDetailPack.ZoneDetails.FirstOrDefault(x=> x.Id == zoneId));
        }

        public async UniTask ToZone(ZoneDetail zoneDetail)
        {
            if (zoneDetail == null) return;
            await (gameSceneManager.ChangeZone(zoneDetail.Id) ?? UniTask.CompletedTask);
            ChangePosition(zoneDetail.SpawnPosition);
            ChangeRotation(zoneDetail.SpawnRotation);
        }

        public async UniTask ToBlock(Belvevik.DTO.BlockDto blockDto)
        {
            // The block's group maps to a zone through GroupIdToZoneId, for example group 7 goes
            // to zone 3.
            await (gameSceneManager.ChangeZone(blockDto.Group.GroupIdToZoneId()) ?? UniTask.CompletedTask);
            // The block is looked up by its Title, not by an id.
            BlockDetail block = blocks.GetBlockDetail(blockDto.Title);
            ChangePosition(block.TeleportPosition.position);
            LookAt(block.transform.position);
        }

        public void ChangePosition(Vector3 position)
        {
            player.transform.position = position;
            // SyncTransforms pushes the new transform to physics at once, so the
            // CharacterController's next move starts from here.
            Physics.SyncTransforms();
        }

        public void ChangeRotation(Vector3 rotation)
        {
            player.transform.eulerAngles = rotation;
        }

        public void LookAt(Vector3 location)
        {
            player.transform.LookAt(location);
        }
    }
}
