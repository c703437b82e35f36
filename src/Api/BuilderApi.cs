/*
 * Wraps the builder endpoints under apiUrl: listing blocks, checking whether one block has
 * TorneZa, listing the blocks that do, and saving a construction either as a ConstructionDto or as
 * an already prepared string. Every call sends the Authorization header from the referenced
 * BelvevikToken, so its token must be set first. Otherwise the results are empty-token requests.
 */
using System.Collections.Generic;
using Core;
using Cysharp.Threading.Tasks;
using Belvevik.DTO;
using UnityEngine;


namespace Api
{
    [CreateAssetMenu(fileName = "BuilderApi", menuName = "Belvevik/Api/BuilderApi")]
    public class BuilderApi : ApiBase
    {
        [SerializeField] 
        private BelvevikToken belvevikToken;

        public async UniTask<List<string>> GetBlocks()
        {
            return await Get<List<string>>($"{apiUrl}/GetBlocks", belvevikToken.GetTokenHeader());
        }

        /// <summary>
        /// The block title goes as the single blockTitle parameter, and the service's answer is
        /// read back as a bool.
        /// </summary>
        public async UniTask<bool> HasTorneZa(string blockTitle)
        {
            return await Get<bool>($"{apiUrl}/HasTorneZa",
                new()
                {
                    ("blockTitle", blockTitle)
                }
                , belvevikToken.GetTokenHeader());
        }
        
        public async UniTask<List<string>> GetBlocksWithTorneZa()
        {
            return await Get<List<string>>($"{apiUrl}/GetBlocksWithTorneZa", belvevikToken.GetTokenHeader());
        }

        public async UniTask<string> SaveConstruction(ConstructionDto construction)
        {
            return await PostBody<ConstructionDto, string>($"{apiUrl}/SaveConstruction",construction, belvevikToken.GetTokenHeader());
        }

        /// <summary>
        /// This overload takes the construction already as a string and uses the single-type
        /// PostBody. It posts to the same endpoint as the ConstructionDto version.
        /// </summary>
        public async UniTask<string> SaveConstruction(string construction)
        {
            return await PostBody<string>($"{apiUrl}/SaveConstruction",construction, belvevikToken.GetTokenHeader());
        }

    }
}
