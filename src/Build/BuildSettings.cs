/*
 * Holds three URL strings as a Unity asset created from the Create menu. Their values are set in
 * the inspector, and the asset exposes them only through read-only properties; no code here writes
 * them.
 */
using UnityEngine;
using Core;

namespace Build
{
    [CreateAssetMenu(fileName = "BuildSettings", menuName = "Belvevik/BuildSettings")]
    public class BuildSettings : BaseScriptableObject
    {
        [SerializeField] private string baseUrl;
        [SerializeField] private string apiUrl;
        [SerializeField] private string multiplayerUrl;
        public string BaseUrl
        { 
            get { return baseUrl; }
        }
        public string ApiUrl
        {
            get { return apiUrl; }
        }
        public string MultiplayerUrl
        { 
            get { return multiplayerUrl; }
        }
    }
}
