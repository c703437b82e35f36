 /*
  * Asset that holds the player's chosen avatar detail and avatar data, loading them from the
  * profile API and saving them to it. Changing the avatar raises OnAvatarChanged, and saving
  * raises it once the request completes. Changing only the data raises nothing.
  */
 using System;
 using System.Linq;
 using Api;
 using Cysharp.Threading.Tasks;
 using Belvevik.DTO;
 using UnityEngine;

 namespace CustomAvatar
{
    [CreateAssetMenu(fileName = "PlayerAvatar", menuName = "Ultraverse/Player/PlayerAvatar")]
    public class PlayerAvatar : ScriptableObject
    {
        [SerializeField] private AvatarDetailPack avatarDetailPack;
        [SerializeField] private ProfileApi profileApi;

        [field: SerializeField] public AvatarDetail AvatarDetail { get; private set; }
        [field: SerializeField] public UserAvatarDto UserAvatarDto { get; private set; }
        public event Action OnAvatarChanged;

        public async UniTask GetUserAvatar()
        {
            var userAvatarDto = await this.profileApi.GetUserAvatar();
            this.ChangeUserAvatarDto(userAvatarDto);

            // With no saved data, the first avatar in the pack is used. Otherwise the saved name
            // is looked up, and AvatarDetail becomes null if that name isn't in the pack.
            if (userAvatarDto == null) this.ChangeAvatar(0);
            else this.ChangeAvatar(userAvatarDto.AvatarName);
        }

        public async UniTask SaveUserAvatar(UserAvatarDto userAvatarDto)
        {
            // The data is stored before the request, so readers see it while the save is pending
            // or if the save fails. Listeners are told only after the save completes.
            this.UserAvatarDto = userAvatarDto;
            await this.profileApi.SaveUserAvatar(userAvatarDto);
            this.OnAvatarChanged?.Invoke();
        }

        public void ChangeAvatar(string avatarName)
        {
            this.AvatarDetail = this.avatarDetailPack.GetAvatarDetailByName(avatarName);
            OnAvatarChanged?.Invoke();
        }

        public void ChangeAvatar(int index)
        {
            // Picks the first entry in the pack, or null when the pack is empty.
            this.AvatarDetail = this.avatarDetailPack.AvatarDetails.FirstOrDefault();
            OnAvatarChanged?.Invoke();
        }

        /// <summary>
        /// Raises no event, so views bound to OnAvatarChanged are not refreshed by this call on its
        /// own.
        /// </summary>
        public void ChangeUserAvatarDto(UserAvatarDto userAvatarDto)
        {
            this.UserAvatarDto = userAvatarDto;
        }
    }
}
