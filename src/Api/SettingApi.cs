/*
 * Fetches all settings once into the serialized settings array, then answers typed lookups by type
 * and key from that cached copy.
 */
using System.Linq;
using Core;
using Cysharp.Threading.Tasks;
using Belvevik.DTO;
using UnityEngine;

namespace Api
{
    [CreateAssetMenu(fileName = "SettingApi", menuName = "Belvevik/Api/SettingApi")]
    public class SettingApi : ApiBase
    {
        [SerializeField]
        private SettingDto[] settings;

        public async UniTask GetSettings()
        {
            settings = await Get<SettingDto[]>($"{apiUrl}/GetSettings");
        }

        public T GetSetting<T>(string type, string key, T defaultValue)
        {
            // The first entry matching both type and key wins.
            var setting = settings.FirstOrDefault(x => x.Type == type && x.Key == key);
            if (setting == null) return defaultValue;
            // Convert.ChangeType throws when Value cannot become T, for example "abc" read as int.
            return (T)System.Convert.ChangeType(setting.Value, typeof(T));
        }
    }
}
