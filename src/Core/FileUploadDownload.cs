using System;
using System.IO;
using System.Linq;
using System.Text.Json.Serialization;
using Cysharp.Threading.Tasks;
using SimpleFileBrowser;
using UnityEngine;
using UnityEngine.Networking;


namespace Core
{
    /// <summary>
    /// Lets users pick GLB model files through the file browser and loads their bytes.
    /// </summary>
    [CreateAssetMenu(fileName = "FileUploadDownload", menuName = "Ultraverse/Core/FileUploadDownload")]
    public class FileUploadDownload : BaseScriptableObject
    {
        [SerializeField]
        private JavaScriptCallback javaScriptCallback;

        /// <summary>
        /// Path holds only the file name, while Url holds the full path or URL the bytes are read
        /// from.
        /// </summary>
        public class FileDetail
        {
            [JsonPropertyName("name")]
            public string Path { get; set; }
            [JsonPropertyName("url")]
            public string Url { get; set; }

            [JsonIgnore]
            public string NameWithoutExtension => System.IO.Path.GetFileNameWithoutExtension(Path);
            [JsonIgnore]
            public string Extension => System.IO.Path.GetExtension(Path);
            [JsonIgnore]
            public byte[] FileBytes { get; set; }
        }

        #region Public Methods

        /// <summary>
        /// Returns null when the picked path is empty or the read fails.
        /// </summary>
        public async UniTask<FileDetail> UploadGLB()
        {
            FileDetail fileDetail = null;
            // Open the file browser and wait until a file is selected
            UploadFileSingle(new[] { "glb" }, fileDetailResult =>
            {
                fileDetail = fileDetailResult;
            });
            // Waits until the picker callback fires; a canceled dialog answers a detail without a
            // path, so this await completes then too.
            await UniTask.WaitUntil(() => fileDetail != null);


            // Check if a valid file path is selected
            if (string.IsNullOrEmpty(fileDetail.Path))
            {
                Debug.LogError("Open file error.");
                return null;
            }


            // Check if the selected path is a URL or a local file path
            if (!fileDetail.Url.StartsWith("blob") && !fileDetail.Url.StartsWith("file"))
            {
                fileDetail.Url = "file://" + fileDetail.Url;
            }

            // Create a UnityWebRequest to fetch the file
            using var webRequest = UnityWebRequest.Get(fileDetail.Url);

            // Wait for the request to complete
            await webRequest.SendWebRequest();

            // Process the result of the request
            if (webRequest.result == UnityWebRequest.Result.Success)
            {
                fileDetail.FileBytes = webRequest.downloadHandler.data;
                return fileDetail;
            }

            LogError(webRequest.error);
            return null;
        }

        public void UploadFileMultiple(string[] filter, Action<FileDetail[]> callback)
        {
            string[] paths = null;

            paths = UnityFileBrowser.FileBrowser
                .OpenFileBrowser("Select a glb model", string.Empty, filter);



            // A canceled or empty selection returns without invoking the callback.
            if (paths == null || paths.Length == 0) return;
            callback?.Invoke(paths.Select(x => new FileDetail
            {
                Path = System.IO.Path.GetFileName(x),
                Url = x
            }).ToArray());
        }

        /// <summary>
        /// The filter argument is ignored; the dialog is always limited to .glb files.
        /// </summary>
        public void UploadFileSingle(string[] filter, Action<FileDetail> callback)
        {
            FileBrowser.SetFilters(false, new[] { new FileBrowser.Filter("Binary GLTF", ".glb") });
            FileBrowser.SetDefaultFilter(".glb");

            FileBrowser.ShowLoadDialog((paths) =>
            {
                callback?.Invoke(new FileDetail
                {
                    Path = System.IO.Path.GetFileName(paths[0]),
                    Url = paths[0],
                });
            }, 
            () =>
            {
                Debug.LogError("Canceled");
                callback?.Invoke(new FileDetail());
            });
        }

        public void DownloadFile(string fileName, byte[] fileBytes, Action callback)
        {
        }

        #endregion
    }
}
