/*
 * Sends the model currently held by FileLoader to the user-asset API when the upload button is
 * clicked. UploadFile runs its checks in order: bytes present, size within a setting-driven limit,
 * and an extension containing ".glb". At the first failing check it shows a notification and
 * stops. It then shows the loading popup and calls RemoveAllAndUpload with a new GUID, the editing
 * block's id and the file name, reporting progress into a FloatVariable. On success it stores the
 * returned DTO on the objectsInScene entry for the model's BuildableObject.
 */
using System;
using Api;
using TorneZa.Data;
using TorneZa.Objects;
using Cysharp.Threading.Tasks;
using Michsky.MUIP;
using ScriptableObjects;
using Belvevik.DTO;
using UnityEngine;
using UnityEngine.UI;

namespace TorneZa {
    public class FileUploader : MonoBehaviour {
        [SerializeField] private UserAssetApi userAssetApi;
        [SerializeField] private FileLoader fileLoader;
        [SerializeField] private SettingApi setting;
        [SerializeField] private TorneZaData torneZaData;
        [SerializeField] private ObjectsInScene objectsInScene;
        [SerializeField] private Button uploadButton;
        [SerializeField] private BoolVariable showLoadingPopup;
        [SerializeField] private FloatVariable progress;
        [SerializeField] private NotificationManager notification;

        void Start() {
            uploadButton.onClick.AddListener(delegate { UploadFile().Forget(); });
        }

        async UniTaskVoid UploadFile() {
            if (fileLoader.ModelBytes == null || fileLoader.ModelBytes.Length == 0) {
                notification.Open();
                notification.title = "Select a file";
                notification.description = "You have select a file to upload";
                notification.UpdateUI();
                return;
            }

            // The limit is compared against the byte count divided by 1000, so it is in thousands
            // of bytes; 5000 is passed as the third argument.
            int totalAssetSize = setting.GetSetting("UserAsset", "TotalModelSize", 5000);
            // Integer division: 5,000,999 bytes gives 5000 and passes a 5000 limit, while
            // 5,001,000 gives 5001 and is rejected.
            if (fileLoader.ModelBytes.Length / 1000 > totalAssetSize) {
                notification.Open();
                notification.title = "File size limit";
                // Also integer division, so a limit of 5000 shows "5 MB" and 2500 shows "2 MB".
                notification.description = $"file size limit is {totalAssetSize / 1000} MB";
                notification.UpdateUI();
                return;
            }

            // Contains is a substring test, so any extension that includes ".glb" passes.
            if (!fileLoader.FileExtension.Contains(".glb")) {
                notification.Open();
                notification.title = "File size limit";
                notification.description = $"file size limit is {totalAssetSize / 1000} MB";
                notification.UpdateUI();
                return;
            }

            showLoadingPopup.SetValue(true);
            // A new GUID is generated for every upload attempt.
            string uniqueId = Guid.NewGuid().ToString();
            UserAssetDto userAssetDto = await userAssetApi.RemoveAllAndUpload(new UserAssetDto {
                    AssetType = Belvevik.Dto.AssetTypesDto.Builder3DModel,
                    BlockId = torneZaData.EditingBlockDto.Id,
                    FileName = fileLoader.FileName,
                    UniqueId = uniqueId
                },
                fileLoader.ModelBytes, progress.SetValue);

            if (userAssetDto == null) {
                notification.Open();
                notification.title = "Upload failed";
                notification.description = "Upload file failed. please try again latter.";
                notification.UpdateUI();
            } else {
                // Looks up the entry FileLoader registered for this model's BuildableObject and
                // attaches the server's DTO to it.
                objectsInScene.UploadedModels[fileLoader.Model.GetComponent<BuildableObject>()].UploadedModelDto = userAssetDto;
            }

            // Reached on both success and failure; the early returns above happen before the popup
            // was shown.
            showLoadingPopup.SetValue(false);
        }
    }
}
