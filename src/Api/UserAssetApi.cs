/*
 * Manages the files a user attaches to blocks: a chunked upload that replaces earlier files, a
 * plain upload, listing assets for several blocks, and removing one or all files of a block. Every
 * request carries the BelvevikToken header. Both uploads name the file after userAssetDto.FileName
 * and report progress through the optional callback.
 */
using System;
using System.Collections.Generic;
using Core;
using Cysharp.Threading.Tasks;
using Belvevik.DTO;
using UnityEngine;

namespace Api
{
    [CreateAssetMenu(fileName = "UserAssetApi", menuName = "Belvevik/Api/UserAssetApi")]
    public class UserAssetApi : ApiBase
    {
        [SerializeField] 
        private BelvevikToken belvevikToken;

        /// <summary>
        /// Goes through ChunkedUpload and receives a UserAssetDto back. Upload below uses the base
        /// Upload instead and receives a string.
        /// </summary>
        public async UniTask<UserAssetDto> RemoveAllAndUpload(UserAssetDto userAssetDto, byte[] fileBytes, Action<float> progressUpdate = null)
        {
            return await ChunkedUpload<UserAssetDto, UserAssetDto>($"{this.apiUrl}/RemoveAllAndUpload", userAssetDto.FileName,
                fileBytes, userAssetDto, this.belvevikToken.GetTokenHeader(), progressUpdate);
        }

        public async UniTask<string> Upload(UserAssetDto userAssetDto, byte[] fileBytes, Action<float> progressUpdate = null)
        {
            return await Upload<UserAssetDto, string>($"{this.apiUrl}/Upload", userAssetDto.FileName,
                fileBytes, userAssetDto, this.belvevikToken.GetTokenHeader(), progressUpdate);
        }

        public async UniTask<List<UserAssetDto>> GetUserAssets(IEnumerable<string> blocksId)
        {
            var parameters = new List<(string, object)>();
            // Each block id becomes its own pair under the same name blocksId, so ids "a" and "b"
            // give two blocksId entries, and an empty sequence sends none.
            foreach ( var blockId in blocksId)
            {
                parameters.Add(("blocksId", blockId));
            }

            return await Get<List<UserAssetDto>>($"{this.apiUrl}/GetUserAssets", parameters, this.belvevikToken.GetTokenHeader());
        }
        
        public async UniTask<string> Remove(string blockId, string fileUrl)
        {
            // Both blockId and fileUrl are passed as parameters of a Get call, so removal is
            // requested the same way as a read.
            return await Get<string>($"{this.apiUrl}/Remove",
                new()
                {
                    ("blockId", blockId),
                    ("fileUrl", fileUrl)
                }, this.belvevikToken.GetTokenHeader());
        }

        public async UniTask<string> RemoveAll(string blockId)
        {
            return await Get<string>($"{this.apiUrl}/RemoveAll",
                new()
                {
                    ("blockId", blockId)
                }, this.belvevikToken.GetTokenHeader());
        }
    }
}
