/*
 * Builds a remote player's avatar. Initialize asks the game API for the avatar saved for the
 * player's wallet and chooses the matching avatar detail, or the pack's first detail when nothing
 * comes back. It then instantiates the model under avatarParent and applies the saved body parts.
 * ChangeBodyPart works on CurrentAvatar, so it only runs after CreateAvatar has set it.
 */
using Api;
using CustomAvatar;
using Belvevik.DTO;
using System;
using System.Linq;
using UnityEngine;

namespace Player
{
    public class NetworkPlayerAvatarEquipment : MonoBehaviour
    {
        [SerializeField]
        private GameApi gameApi;
        [SerializeField]
        private AvatarDetailPack avatarDetailPack;
        [SerializeField]
        private Transform avatarParent;

        public GameObject CurrentAvatar { get; private set; }
        private UserAvatarDto userAvatarDto;
        private AvatarDetail avatarDetail;

        /// <summary>
        /// Fire-and-forget: the caller cannot await it, so CurrentAvatar stays null until the API
        /// call returns.
        /// </summary>
        public async Cysharp.Threading.Tasks.UniTaskVoid Initialize(PlayerInformation playerInformation)
        {
            userAvatarDto = await gameApi.GetUserAvatar(playerInformation.Wallet);
            if(userAvatarDto != null)
            {
                avatarDetail = avatarDetailPack.GetAvatarDetailByName(userAvatarDto.AvatarName);
            }
            else
            {
                // The fallback avatar gets no body-part changes, because FillAvatar returns early
                // when the data is null.
                avatarDetail = avatarDetailPack.AvatarDetails.FirstOrDefault();
            }
            CreateAvatar();
        }
        private void CreateAvatar()
        {
            // No earlier model is removed, so each Initialize call adds another instance.
            CurrentAvatar = Instantiate(avatarDetail.Model, avatarParent);
            FillAvatar(CurrentAvatar);
        }

        private void FillAvatar(GameObject avatar)
        {
            if (userAvatarDto == null)
            {
                return;
            }

            foreach (var (bodyPart, index) in userAvatarDto.BodyPartIndexes)
            {
                ChangeBodyPart(bodyPart, index);
            }
        }

        /// <summary>
        /// Same rule as the local equipment: every part in the target's AffectedByGroup is hidden,
        /// then the target is shown with Materials[index]. An unknown id only logs an error.
        /// </summary>
        private void ChangeBodyPart(string id,int index)
        {
            var targetBodyPart = avatarDetail.AllBodyParts.FirstOrDefault(x => x.Id == id);
            if(targetBodyPart == null)
            {
                Debug.LogError($"Avatar part {id} - {index} not fount");
                return;
            }

            var groupedBodyParts = avatarDetail.AllBodyParts.GroupBy(x => new { x.AffectedByGroup });
            foreach (var bodyPartGroup in groupedBodyParts)
            {
                if (bodyPartGroup.Key.AffectedByGroup == targetBodyPart.AffectedByGroup)
                {
                    foreach (var bodyPart in bodyPartGroup)
                    {
                        CurrentAvatar.transform.Find(bodyPart.Id).gameObject.SetActive(false);
                    }
                }
            }

            var skinnedMeshRenderer = CurrentAvatar.transform.Find(targetBodyPart.Id).GetComponent<SkinnedMeshRenderer>();
            skinnedMeshRenderer.gameObject.SetActive(true);
            skinnedMeshRenderer.material = targetBodyPart.Materials[index];
        }
    }
}
