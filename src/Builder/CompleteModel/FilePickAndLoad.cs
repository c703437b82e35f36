/*
 * Lets the user pick a GLB file through the browser upload component and imports it with glTFast
 * under a new GameObject at the parent's origin. It then records the file's bytes, name and
 * extension for FileUploader to send. Enabling the component clears any earlier preview and moves
 * the parent onto the block being edited. A new pick also destroys the old children and removes
 * them from the builder UI before loading. The loaded model is registered with the builder UI
 * under the id "must-upload".
 */
using UnityEngine;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;
using GLTFast;
using System;
using City;

namespace Builder.CompleteModel
{
    [RequireComponent(typeof(Button))]
    public class FilePickAndLoad : MonoBehaviour
    {
        [SerializeField] private GameObject modelParent;
        [SerializeField] private GameObject currentEditingBlock;
        [SerializeField] private Core.FileUploadDownload browserFileUploadDownload = null;
        private Button fileLoadButton;

        public byte[] ModelBytes { get; private set; }
        public string FileName { get; private set; }
        public string FileExtension { get; private set; }
        public GameObject Model { get; set; }
        
        private void Start()
        {
            fileLoadButton = GetComponent<Button>();
            // UniTask.UnityAction wraps the async method, so a click starts it without the button
            // waiting for it.
            fileLoadButton.onClick.AddListener(UniTask.UnityAction(LoadModelGLTFast));
        }
        /// <summary>
        /// Each time this is enabled, any earlier preview and its file are cleared and the parent is
        /// moved onto the block being edited.
        /// </summary>
        private void OnEnable()
        {
            ModelBytes = null;
            Model = null;
            modelParent.transform.position = currentEditingBlock.transform.position;
            foreach (Transform t in modelParent.transform)
            {
                Destroy(t.gameObject);
            }
        }
        public async UniTaskVoid LoadModelGLTFast()
        {
            Core.FileUploadDownload.FileDetail file = await browserFileUploadDownload.UploadGLB();
            // On a null result the current preview and the stored file values stay as they are.
            if (file == null)
            {
                return;
            }
            foreach (Transform t in modelParent.transform)
            {
                Destroy(t.gameObject);
                // Destroy is deferred to the end of the frame in Unity, so the child is still a
                // valid object when it is passed to the builder UI.
                SceneManagement.Instance.BuilderUI.Delete(t.gameObject);
            }
            // Not awaited: the called method is async void, so this method returns before the
            // import finishes.
            LoadModelFromFileGLTFast(file);
        }
        private async void LoadModelFromFileGLTFast(Core.FileUploadDownload.FileDetail fileDetail)
        {
            Model = new GameObject("UploadedModel");
            var gltf = new GltfImport();
            // When parsing fails, the steps below still run on the empty GameObject.
            if(await gltf.LoadGltfBinary(fileDetail.FileBytes) == true)
            {
                await gltf.InstantiateMainSceneAsync(Model.transform);
            }
            Model.transform.parent = modelParent.transform;
            Model.transform.localPosition = Vector3.zero;
            Model.SetActive(true);
            Core.Utilities.AddAndFitBoxCollider(Model);

            // FileUploader reads these values. Until this line runs they hold the previous file's
            // values, or null for ModelBytes after OnEnable.
            ModelBytes = fileDetail.FileBytes;
            FileExtension = fileDetail.Extension;
            // The extension is appended as given; for example, "house" and ".glb" give
            // "house.glb".
            FileName = fileDetail.NameWithoutExtension + fileDetail.Extension;
            SceneManagement.Instance.BuilderUI.AddModel(Model, "must-upload");
        }
    }
}
