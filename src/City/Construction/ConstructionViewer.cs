/*
 * Loads its block's construction when something enters the loading collider, placing the models as
 * children of this object. The GameObject's own name records which construction is loaded: Reload
 * compares it with the current construction's ToString, does nothing when they match, and
 * otherwise clears the children, renames itself and hands the construction to the shared loader.
 */
using Api;
using Cysharp.Threading.Tasks;
using Belvevik.DTO;
using UnityEngine;
using Utilities = Core.Utilities;

namespace City.Construction
{
    public class ConstructionViewer : MonoBehaviour
    {
        [SerializeField] private Block.BlockDetail blockDetail;
        [SerializeField] private Constructions constructions;
        [SerializeField] private Core.ColliderEvents loadingCollider;
        [SerializeField] private ConstructionsLoader constructionsLoader;
        [SerializeField] private GameApi gameApi;
        [SerializeField] private SettingApi setting;
        [SerializeField] private GameObject desktopAssetOnly;

        /// <summary>
        /// Evaluated on every access, so each read reflects the Constructions data at that moment.
        /// </summary>
        private ConstructionDto constructionDto =>
            constructions.GetConstructionDto(blockDetail.ZoneId, blockDetail.BlockId);

        private void Awake()
        {
            loadingCollider.Enter += LoadingAreaEnter;
            loadingCollider.Exit += LoadingAreaExit;
        }

        private void OnDestroy()
        {
            loadingCollider.Enter -= LoadingAreaEnter;
            loadingCollider.Exit -= LoadingAreaExit;
        }

        public async UniTask Reload()
        {
            if (constructionDto == null || name == constructionDto.ToString())
            {
                return;
            }

            if (name != constructionDto.ToString())
            {
                ClearModels();
            }

            // Renamed before the await, so a second Reload starting meanwhile sees the
            // construction as loaded and returns early.
            name = constructionDto.ToString();

            if (await HasDesktopAsset())
            {
                if (gameObject.activeSelf)
                {
                    desktopAssetOnly.SetActive(true);
                }
            }
            else
            {
                constructionsLoader.LoadModel(transform, constructionDto);
            }
        }

        private void ClearModels()
        {
            for (var i = 0; i < transform.childCount; i++)
            {
                // Destroy takes effect at the end of the frame, so childCount does not shrink
                // during the loop and every child is reached.
                Destroy(transform.GetChild(i).gameObject);
            }

            name = "ConstructionViewer";
        }

        private void LoadingAreaEnter()
        {
            Reload().Forget();
        }

        private void LoadingAreaExit()
        {
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            desktopAssetOnly.SetActive(false);
        }

        private async UniTask<bool> HasDesktopAsset()
        {
            return false;
        }
    }
}
