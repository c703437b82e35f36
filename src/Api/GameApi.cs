/*
 * Reads game data from the service: one construction by block id, all constructions of a zone,
 * building counts, billboard URLs, avatars by wallet and model file sizes. None of these calls
 * passes a token header. Both construction reads turn each building's ModelUrl from the path the
 * service sends into a full address. They do this by prefixing buildSettings.BaseUrl and a slash,
 * so callers get addresses they can load directly.
 */
using System;
using System.Collections.Generic;
using Core;
using Cysharp.Threading.Tasks;
using Belvevik.DTO;
using UnityEngine;
using UnityEngine.Serialization;
using Object = System.Object;

namespace Api
{
    [CreateAssetMenu(fileName = "GameApi", menuName = "Belvevik/Api/GameApi")]
    public class GameApi : ApiBase
    {
        public async UniTask<ConstructionDto> GetConstruction(string blockId)
        {
            var response = await Get<ConstructionDto>($"{apiUrl}/GetConstruction", new()
            {
                ("blockId", blockId)
            });
            // A null response, or one without buildings, is returned unchanged, so callers still
            // have to check for null.
            if (response == null || response.Buildings == null) return response;
            foreach (var asset in response.Buildings)
            {
                if (asset.ModelUrl == null) continue;
                // Example: BaseUrl "B" and ModelUrl "m/a.glb" give "B/m/a.glb". Buildings whose
                // ModelUrl is null are skipped and stay null. The prefix is added without
                // inspecting the path, so ModelUrl is treated as relative exactly as received.
                asset.ModelUrl = buildSettings.BaseUrl + "/" + asset.ModelUrl;
            }
        
            return response;    
        }

        public async UniTask<List<ConstructionDto>> GetConstructions(Int32 zoneId)
        {
            isProcessing = true;
            var response = await Get<List<ConstructionDto>>($"{apiUrl}/GetConstructions", new()
            {
                ("zoneId", zoneId)
            });
        
            // Applies the same model path prefixing as GetConstruction to every construction in
            // the list; a null result, or a construction without buildings, is left unchanged.
            if (response == null) return response;
            foreach (var construction in response)
            {
                if (construction.Buildings == null) continue;
                foreach (var building in construction.Buildings)
                {
                    if(building.ModelUrl == null) continue;
                    building.ModelUrl = buildSettings.BaseUrl + "/" + building.ModelUrl;
                }
            } 
        
            return response;
        }

        public async UniTask<List<BuildingCountDto>> GetBuildingsCount()
        {
            // Takes no parameters and returns the list of count entries exactly as the service
            // sends it.
            return await Get<List<BuildingCountDto>>($"{apiUrl}/GetBuildingsCount");
        }

        public async UniTask<String> GetBillboardUrl(string billboardId)
        {
            return await Get<string>($"{apiUrl}/GetBillboardUrl", new()
            {
                ("billboardId", billboardId)
            });
        }

        public async UniTask<UserAvatarDto> GetUserAvatar(string wallet)
        {
            return await Get<UserAvatarDto>($"{apiUrl}/GetUserAvatar", new()
            {
                ("wallet", wallet)
            });
        }
        
        public async UniTask<long> GetModelFileSize (string modelUniqueId)
        {
            return await Get<long>($"{apiUrl}/GetModelFileSize", new()
            {
                ("modelUniqueId", modelUniqueId)
            });
        }
    }
}
