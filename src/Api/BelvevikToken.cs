/*
 * Keeps a bearer token in a shared asset and builds the Authorization header that the API assets
 * referencing it send. SetToken replaces the value, and each GetTokenHeader call returns a new
 * one-entry dictionary.
 */
using System.Collections.Generic;
using Core;
using UnityEngine;

namespace Api
{
    [CreateAssetMenu(fileName = "BelvevikToken", menuName = "Belvevik/Api/BelvevikToken")]
    public class BelvevikToken : BaseScriptableObject
    {
        [TextArea(10, 15)] [SerializeField] private string token;

        private void OnEnable()
        {
            // Runs whenever Unity enables the asset, so a token typed into the inspector or set
            // earlier is cleared until SetToken is called again.
            token = "";
        }
        
        public string Token => token;
        public string TokenWithBearer => "Bearer " + Token;

        public Dictionary<string, string> GetTokenHeader()
        {
            return new()
            {
                { "Authorization", TokenWithBearer }
            };
        }

        public void SetToken(string token)
        {
            this.token = token;
        }
    }
}
