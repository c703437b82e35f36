/*
 * Loads the block being edited when the scene starts. It fetches the block's saved construction
 * and has TorneZaManager rebuild its models. It then replaces everything under groundParent with
 * the block's ground prefab and sets the grid rotation and camera bounds from that ground. Nothing
 * happens when no block is set for editing.
 */
using Api;
using Cysharp.Threading.Tasks;
using Belvevik.DTO;
using TorneZa.CameraSystem;
using Belvevik.Dto;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace TorneZa
{
    public class ModelLoader : MonoBehaviour
    { 
        [SerializeField] private GameApi gameApi;
        [SerializeField] private TorneZaBlocks torneZaBlocks;
        [SerializeField] private TorneZaData torneZaData;
        [SerializeField] private TorneZaManager torneZaManager;
        [SerializeField] private Camera builderCamera;
        [SerializeField] private Transform groundParent;
        [SerializeField] private CameraBoundaries cameraBoundaries;

        /// <summary>
        /// Null until LoadModel has finished.
        /// </summary>
        public TorneZaBlockDetail TorneZaBlockDetail { get; private set; }
        
        // Start is called before the first frame update
        void Start()
        {
            // Start returns before loading completes.
            LoadModel().Forget();
        }

        private async UniTaskVoid LoadModel()
        {
            if (torneZaData.EditingBlockDto == null) return;
            ConstructionDto constructionDto = await gameApi.GetConstruction(torneZaData.EditingBlockDto.Id);

            await torneZaManager.LoadModels(constructionDto);

            
            // Existing children of groundParent are removed before the block prefab is added.
            foreach (Transform groundObject in groundParent)
            {
                Destroy(groundObject.gameObject);
            }
            
            TorneZaBlockDetail = Instantiate(torneZaBlocks.GetBlockGroupPrefabByGroupId(torneZaData.EditingBlockDto.Group), groundParent);

            
            // Only x and negated z are taken from the stored position; the block sits at height 0
            // and keeps only its yaw.
            TorneZaBlockDetail.transform.position = new Vector3(torneZaData.BlockPosition.x, 0, -torneZaData.BlockPosition.z);
            TorneZaBlockDetail.transform.eulerAngles = new Vector3(0, torneZaData.BlockRotation.eulerAngles.y, 0);
            
            torneZaData.SetGround(TorneZaBlockDetail);

            // The parent is scaled after the block was positioned, so the block's size and its
            // offset from groundParent both grow by 2.2 on x and z before the bounds math below.
            groundParent.localScale = new Vector3(2.2f, 1f, 2.2f);
            
            // Example: position (10,0,-4) and lossyScale (4,1,4) give (10,0,-4) - (2,0.5,2) +
            // (0,2,0) = (8,1.5,-6).
            Vector3 groundPosition = TorneZaBlockDetail.transform.position - TorneZaBlockDetail.transform.lossyScale / 2 + Vector3.up * TorneZaBlockDetail.transform.lossyScale.x /2f;
            // Aligns the scene grid's rotation with the block's yaw.
            RTG.MonoSingleton<RTG.RTSceneGrid>.Get.Settings.RotationAngles = new Vector3(0, torneZaData.BlockRotation.eulerAngles.y, 0);
            cameraBoundaries.Init(groundPosition, TorneZaBlockDetail.BuilderCollider);
        }
    }
}
