/*
 * Saves and reads the signed-in user's avatar. Both calls carry the BelvevikToken header, and
 * unlike GameApi.GetUserAvatar no wallet is passed, so the header alone identifies the user.
 */
using Core;
using Cysharp.Threading.Tasks;
using Belvevik.DTO;
using UnityEngine;

namespace Api
{
    [CreateAssetMenu(fileName = "ProfileApi", menuName = "Belvevik/Api/ProfileApi")]
    public class ProfileApi : ApiBase
    {
        [SerializeField] 
        private BelvevikToken belvevikToken;

        public async UniTask<string> SaveUserAvatar(UserAvatarDto userAvatarDto)
        {
            return await PostBody<UserAvatarDto, string>($"{apiUrl}/SaveUserAvatar",userAvatarDto, belvevikToken.GetTokenHeader());
        }
        
        public async UniTask<UserAvatarDto> GetUserAvatar()
        {
            return await Get<UserAvatarDto>($"{apiUrl}/GetUserAvatar", belvevikToken.GetTokenHeader());
        }

    }
}
