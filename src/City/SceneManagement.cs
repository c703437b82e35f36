/*
 * Switches the scene between a play-mode root and a build-mode root and exposes the last awoken
 * instance through a static property. Awake sets quality level 1 and 30 frames per second, points
 * the RTG focus camera at the builder camera, turns the gizmo plugin off and starts in play mode.
 * SwitchToBuildMode loads a block for editing, teleports to it, hides its constructions, places
 * the builder camera and turns on build mode and the plugin. SwitchToPlayMode undoes this for the
 * block that builderData still holds.
 */
using Api;
using Builder;
using City.Block;
using Cysharp.Threading.Tasks;
using SignalR;
using UnityEngine;
using Main;
using City.Zone;
using RTG;
using Builder.Gizmo;
using Belvevik.DTO;

namespace City
{
    public class SceneManagement : MonoBehaviour
    {
        public static SceneManagement Instance { get; private set; }
        [SerializeField] private TeleportManager teleportManager;
        [SerializeField] private GameSceneManager gameSceneManager;
        [SerializeField] private BuilderData builderData;
        [SerializeField] private UltraverseSignalRClient ultraverseSignalRClient;
        public GameObject BuildMode;
        public GameObject PlayMode;
        public BuilderUI BuilderUI;
        public GizmoManager GizmoManager;
        public bool IsInBuildMode;
        private void Awake()
        {
            QualitySettings.SetQualityLevel(1);
            Application.targetFrameRate = 30;
            MonoSingleton<RTFocusCamera>.Get.SetTargetCamera(GizmoManager.BuilderCamera);
            MonoSingleton<RTGApp>.Get.SetPluginActive(false);
            // Each Awake overwrites Instance, so with several objects the most recently awoken one
            // is returned.
            Instance = this;
            if (ultraverseSignalRClient.IsConnected)
            {
                BuildMode.SetActive(false);
                PlayMode.SetActive(true);
            }
            BuildMode.SetActive(false);
            PlayMode.SetActive(true);
        }

        public async UniTask SwitchToBuildMode(BlockDto block)
        {
            IsInBuildMode = true;

            // EditingBlockDetail is read only after EditBlock and the teleport, which includes the
            // zone change, have both finished.
            builderData.EditBlock(block);
            await teleportManager.ToBlock(block);
            BlockDetail blockDetail = builderData.EditingBlockDetail;
            // These are hidden while editing and shown again by SwitchToPlayMode.
            blockDetail.HideConstructionsAndModels();
            // The build camera starts 2 units off each side and 5 above the block, looking at it, and
            // is kept inside the block's collider.
            GizmoManager.BuilderCameraMovment.InitialePlace = blockDetail.transform.position + new UnityEngine.Vector3(2, 5, 2);
            GizmoManager.BuilderCameraMovment.transform.position = GizmoManager.BuilderCameraMovment.InitialePlace;
            GizmoManager.BuilderCameraMovment.transform.LookAt(blockDetail.transform);
            GizmoManager.BuilderCameraMovment.BlockBound = blockDetail.BuilderCollider;
            // Moves the player to the block's teleport point; the zone was already changed inside
            // ToBlock.
            teleportManager.ChangePosition(blockDetail.TeleportPosition.position);
            PlayMode.SetActive(false);
            BuildMode.SetActive(true);
            MonoSingleton<RTGApp>.Get.SetPluginActive(true);
        }

        public void SwitchToPlayMode()
        {
            IsInBuildMode = false;
            // Uses the block builderData holds from the last SwitchToBuildMode to show again the
            // constructions hidden there.
            builderData.EditingBlockDetail.ShowConstructionsAndModels();
            BuildMode.SetActive(false);
            PlayMode.SetActive(true);
            MonoSingleton<RTGApp>.Get.SetPluginActive(false);
        }

    }
}
