/*
 * Shows the upload-model panel only when the UploadModel/Enable setting is true, falling back to
 * hidden when the setting gives false by default.
 */
using UnityEngine;
using Api;

namespace Builder.CompleteModel
{
    public class ModelPanel : MonoBehaviour
    {
        [SerializeField]
        private SettingApi settings;
        private void Start()
        {
            bool uploadModel = settings.GetSetting("UploadModel", "Enable", false);
            gameObject.SetActive(uploadModel);
        }
    }
}
