/*
 * Creatable asset whose one method hands a URL string to Unity's Application.OpenURL.
 */
using UnityEngine;

namespace Core
{
    [CreateAssetMenu(fileName = "UrlOpener", menuName = "Ultraverse/UrlOpener")]
    public class UrlOpener : BaseScriptableObject
    {
        public void OpenUrrl(string url)
        {
            Application.OpenURL(url);
        }
    }
}
