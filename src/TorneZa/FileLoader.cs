/*
 * Lets the user pick a binary glTF file through the browser upload component and replaces any
 * previously loaded model with it. LoadModelGLTFast awaits the upload and stops if no file detail
 * comes back. Otherwise LoadModelFromFileGLTFast destroys the old Model and imports the bytes with
 * GLTFast under a fresh GameObject. It then places that object at the current block's transform
 * and makes it a selectable, kinematic buildable object registered in objectsInScene. The bytes,
 * name and extension it records, together with Model, are what FileUploader reads when the user
 * later uploads.
 */
using TorneZa.Data;
using TorneZa.Objects;
using Core;
using Cysharp.Threading.Tasks;
using GLTFast;
using ScriptableObjects;
using UnityEngine;
using UnityEngine.UI;

namespace TorneZa {
    public class FileLoader : MonoBehaviour {
        [SerializeField] private TorneZaModelEvent onModelSelected;
        [SerializeField] private FileUploadDownload browserFileUploadDownload;
        public byte[] ModelBytes { get; private set; }
        public string FileName { get; private set; }
        public string FileExtension { get; private set; }
        public GameObject Model { get; private set; }
        [SerializeField] private Button fileLoadButton;
        [SerializeField] private BuildableObjectReferences buildableObjectReferences;
        [SerializeField] private GameObject parent;
        [SerializeField] private ModelLoader modelLoader;
        [SerializeField] private BoolVariable showLoadingPopup;
        [SerializeField] private ObjectsInScene objectsInScene;
        void Start() {
            // Forget starts the async load without awaiting it, so the click handler returns at
            // once and the load continues over later frames.
            fileLoadButton.onClick.AddListener(delegate { LoadModelGLTFast().Forget(); });
        }

        public async UniTaskVoid LoadModelGLTFast() {
            FileUploadDownload.FileDetail fileDetail = await browserFileUploadDownload.UploadGLB();
            if (fileDetail == null) {
                return;
            }

            await LoadModelFromFileGLTFast(fileDetail);
        }

        async UniTask LoadModelFromFileGLTFast(FileUploadDownload.FileDetail fileDetail) {
            // The old model is destroyed before Model is reassigned, so only one uploaded model
            // object exists under this loader at a time.
            if (Model != null) {
                Destroy(Model);
            }

            showLoadingPopup.SetValue(true);
            Model = new GameObject("UploadedModel") { layer = LayerMask.NameToLayer("BuilderModel") };

            var gltf = new GltfImport();
            // If parsing fails, nothing is instantiated but the steps below still run on the empty
            // UploadedModel object.
            if (await gltf.LoadGltfBinary(fileDetail.FileBytes)) {
                await gltf.InstantiateMainSceneAsync(Model.transform);
            }

            // Clearing before adding below leaves objectsInScene holding just this model as the
            // uploaded one.
            objectsInScene.ClearUploadedModels();
            Model.transform.SetParent(parent.transform);
            Model.SetActive(true);
            Core.Utilities.AddAndFitBoxCollider(Model);
            Model.transform.localPosition = Vector3.zero;
            // World position and rotation override the zeroed local position; with no block detail
            // the model sits at the origin with identity rotation.
            Model.transform.position = modelLoader.TorneZaBlockDetail?.transform.position ?? Vector3.zero;
            Model.transform.rotation = modelLoader.TorneZaBlockDetail?.transform.rotation ?? Quaternion.identity;

            BuildableObject buildableObject = Model.AddComponent<BuildableObject>();
            buildableObject.SetBuildableObjectReferences(buildableObjectReferences);
            buildableObject.GetObjectsToHighlightWhenSelected();
            // Kinematic so physics never moves the model while it still has a Rigidbody for
            // collisions and triggers.
            Model.AddComponent<Rigidbody>().isKinematic = true;
            ModelBytes = fileDetail.FileBytes;
            FileExtension = fileDetail.Extension;
            // For example "chair" and ".glb" give "chair.glb".
            FileName = fileDetail.NameWithoutExtension + fileDetail.Extension;
            objectsInScene.AddUploadedModel(Model.GetComponent<BuildableObject>(), Model, null);
            showLoadingPopup.SetValue(false);
        }
    }
}
