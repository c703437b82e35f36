/*
 * Calls the wallet Sync endpoint with the BelvevikToken header and returns the answer untyped as
 * object, so callers must cast or inspect it themselves.
 */
using Core;
using Cysharp.Threading.Tasks;
using Belvevik.DTO;
using UnityEngine;

namespace Api
{
    [CreateAssetMenu(fileName = "WalletApi", menuName = "Belvevik/Api/WalletApi")]
    public class WalletApi : ApiBase
    {
        [SerializeField] 
        private BelvevikToken belvevikToken;

        public async UniTask<object> Sync()
        {
            return await Get<object>($"{this.apiUrl}/Sync", belvevikToken.GetTokenHeader());
        }
        
    }
}
