/*
 * Uploads the model picked by FilePickAndLoad as a user asset tied to the block being edited. It
 * rejects empty input, files over a size limit read from settings, and extensions without ".glb".
 * It then shows a spinner popup whose progress follows the upload callback. A new GUID becomes the
 * asset's unique id and, on success, the model is registered with the builder UI again under that
 * id. Failures and exceptions both end in a message, and the spinner is closed in every case that
 * reaches the upload.
 */
using UnityEngine;
using UnityEngine.UI;
using Api;
using Belvevik.DTO;
using Cysharp.Threading.Tasks;
using Ricimi;
using System;
using Belvevik.Dto;

namespace Builder.CompleteModel
{
    [RequireComponent(typeof(Button))]
    public class FileUploader : MonoBehaviour
    {
        [SerializeField] private Api.UserAssetApi userAssetApi = null;
        [SerializeField] private BuilderData builderData = null;
        [SerializeField] private FilePickAndLoad filePickAndLoad;
        [SerializeField] private SettingApi setting;
        [SerializeField] private Popup spinnerPopup;
        [SerializeField] private Transform popupParent;
        private Button uploadButton;
        
        private void Start()
        {
            uploadButton = GetComponent<Button>();
            uploadButton.onClick.AddListener(UniTask.UnityAction(UploadFile));
        }
        private async UniTaskVoid UploadFile()
        {
            if (filePickAndLoad.ModelBytes == null || filePickAndLoad.ModelBytes.Length == 0)
            {
                Ui.MessageBox.Instance.Show("load a file first, then upload.", 2);
                return;
            }
            // The limit is in kilobytes, with a default of 5000. A 5,300,000-byte file gives 5300
            // below and is rejected.
            int maxSize = setting.GetSetting<int>("UserAsset", "TotalModelSize", 5000);
            // Integer division truncates, so with a limit of 5000 a 5,000,999-byte file gives 5000
            // and still passes.
            if (filePickAndLoad.ModelBytes.Length / 1000 > maxSize)
            {
                // Integer division again: a limit of 5000 shows as 5 MB, and a limit of 2500 shows
                // as 2 MB.
                Ui.MessageBox.Instance.Show($"file size limit is {maxSize / 1000} MB", 5);
                return;
            }
            else if (filePickAndLoad.FileExtension.Contains(".glb") == false)
            {
                // Contains is ordinal and case-sensitive, so an extension such as ".GLB" also ends
                // here.
                Ui.MessageBox.Instance.Show("your model file format not accepted", 5);
                return;
            }
            Popup spinner = Instantiate(spinnerPopup, popupParent);
            SpinnerProgress spinnerProgress = spinner.GetComponent<SpinnerProgress>();
            spinner.Open();
            Ui.MessageBox.Instance.Show("uploading file please wait until response", 5);
            // Created before the request, so the same id goes to the server and, on success, to
            // the builder UI.
            string uniqueId = Guid.NewGuid().ToString();
            try
            {
                UserAssetDto userAssetDto = new UserAssetDto
                {
                    AssetType = AssetTypesDto.Model,
                    BlockId = builderData.EditingBlockDto.Title,
                    FileName = filePickAndLoad.FileName,
                    UniqueId = uniqueId
                };
                // Each progress value is forwarded to the spinner as it arrives. A null result is
                // handled as a failed upload.
                UserAssetDto result = await userAssetApi.RemoveAllAndUpload(userAssetDto, filePickAndLoad.ModelBytes, (progress) => { spinnerProgress.UpdateProgress(progress); });
                if (result != null)
                {
                    Ui.MessageBox.Instance.Show("Your model uploaded successfully, now you can (Move/Scale/Rotate) it and then save it (Press G).", 5);
                    City.SceneManagement.Instance.BuilderUI.AddModel(filePickAndLoad.Model, uniqueId);
                }
                else
                {
                    Ui.MessageBox.Instance.Show("Upload failed. please try again latter.", 5);
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogException(ex);
                Ui.MessageBox.Instance.Show("Upload failed. please try again latter.", 5);
            }
            // Reached after success, a null result and a caught exception, since the catch does
            // not rethrow.
            spinner.Close();
        }
    }
}
