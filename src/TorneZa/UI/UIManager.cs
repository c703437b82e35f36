/*
 * Builds the model catalogue sidebar and keeps the builder UI in step with shared state. At Start
 * one button is made per asset pack. Clicking a pack toggles its selection: a newly selected pack
 * fills a panel with rendered previews of its models and scales the panel open, and a preview
 * click closes the panel and raises onModelSelected. Bool variables and events show or hide the
 * cancel and advanced-mode confirm buttons, lock the sidebar while building or while an object is
 * selected, and open a processing popup whose spinner follows the progress value.
 */
using System.Collections.Generic;

using TorneZa.Advanced;
using TorneZa.Data;
using TorneZa.ObjectSelection;
using TorneZa.Objects;

using Main;

using Ricimi;

using ScriptableObjects;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

namespace TorneZa.UI
{
    public class UIManager : MonoBehaviour
    {
        [SerializeField] private TorneZaAssetDatabase assetDatabase;
        [SerializeField] private TorneZaModelEvent onModelSelected;
        [SerializeField] private CanvasGroup sideBarCanvasGroup;

        [SerializeField] private ModelPackButton modelPackButtonPrefab;
        [SerializeField] private Transform modelPackButtonParent;

        [SerializeField] private ModelPreviewButton modelPreviewButtonPrefab;
        [SerializeField] private Transform modelPreviewImageParent;
        [SerializeField] private Transform previewPanel;

        [SerializeField] private BuildableObjectEvent placeObjectEvent;

        [SerializeField] private CancelButton cancelButton;
        [SerializeField] private ActionEvent cancelAction;

        [SerializeField] private BoolVariable isBuilding;

        [SerializeField] private BoolVariable isAdvancedModeActive;
        [SerializeField] private Button advancedModeConfirmButton;

        [SerializeField] private BoolVariable isObjectSelected;

        [SerializeField] private Popup processingPopup;
        [SerializeField] private BoolVariable isProcessing;
        [SerializeField] private FloatVariable progress;

        [SerializeField] private Button exitButton;
        [SerializeField] private GameSceneManager gameSceneManager;

        [SerializeField] private UploadModelController uploadModelController;

        private readonly List<ModelPackButton> modelPackButtons = new();

        private Popup currentProcessingPopup;

        /// <summary>
        /// Initialize is public as well. Each call adds another set of pack buttons, since
        /// modelPackButtons is never cleared.
        /// </summary>
        private void Start()
        {
            Initialize();
        }

        /// <summary>
        /// Each listener added here is removed in OnDisable, so disabling and enabling again does
        /// not register it twice.
        /// </summary>
        private void OnEnable()
        {
            cancelAction.OnEventRaised += HideCancelButton;
            isBuilding.OnValueChanged += HandleIsBuilding;
            placeObjectEvent.OnEventRaised += OnNewObjectSelectedForDragAndDrop;
            isAdvancedModeActive.OnValueChanged += OnAdvancedModeActiveChanged;
            isObjectSelected.OnValueChanged += HandleIsObjectSelected;
            exitButton.onClick.AddListener(OnExitButtonClicked);
            isProcessing.OnValueChanged += HandleIsProcessing;
            progress.OnValueChanged += HandleProgress;
        }

        private void OnDisable()
        {
            cancelAction.OnEventRaised -= HideCancelButton;
            isBuilding.OnValueChanged -= HandleIsBuilding;
            placeObjectEvent.OnEventRaised -= OnNewObjectSelectedForDragAndDrop;
            isAdvancedModeActive.OnValueChanged -= OnAdvancedModeActiveChanged;
            isObjectSelected.OnValueChanged -= HandleIsObjectSelected;
            exitButton.onClick.RemoveListener(OnExitButtonClicked);
            isProcessing.OnValueChanged -= HandleIsProcessing;
            progress.OnValueChanged -= HandleProgress;
        }

        public void Initialize()
        {
            foreach (var pack in assetDatabase.Packs)
            {
                InitializeModelPackButton(pack);
            }

            // Gives the upload controller a reference back to this manager so it can call
            // ClickOnUploadModel.
            uploadModelController.Init(this);
        }

        private void InitializeModelPackButton(TorneZaModelPack pack)
        {
            var button = Instantiate(modelPackButtonPrefab, modelPackButtonParent);
            // When ChangeSelected returns true this pack opens; otherwise the preview panel
            // closes. In both cases the upload panel is hidden.
            button.UpdatePack(pack, () =>
            {
                if (button.ChangeSelected())
                {
                    OnModelPackButtonClicked(pack, button);
                }
                else
                {
                    ClosePreviewPanel();
                }

                uploadModelController.Hide();
            });
            modelPackButtons.Add(button);
        }

        private void OnModelPackButtonClicked(TorneZaModelPack pack, ModelPackButton button)
        {
            // Keeps only one pack selected: all are cleared, this one is set, then HandleSelect
            // runs on each button.
            modelPackButtons.ForEach(m => m.SetSelected(false));
            button.SetSelected(true);
            modelPackButtons.ForEach(modelPackButton => modelPackButton.HandleSelect());
            ShowModelPreviews(pack.Models);
        }

        private void ShowModelPreviews(TorneZaModel[] models)
        {
            // Destroy is deferred to end of frame, so old previews sit beside the new ones until
            // then. Their generated sprites and textures go with them.
            foreach (Transform child in modelPreviewImageParent)
            {
                // Every child of the preview parent needs a ModelPreviewButton with an icon, or
                // this lookup fails.
                Sprite oldIcon = child.GetComponent<ModelPreviewButton>().Icon;
                Destroy(oldIcon.texture);
                Destroy(oldIcon);
                Destroy(child.gameObject);
            }

            foreach (var model in models)
            {
                var modelPreview = Instantiate(modelPreviewButtonPrefab, modelPreviewImageParent);

                // Alpha 0 makes the preview background transparent. The value is static generator
                // state, so it is set before each render.
                RuntimePreviewGenerator.BackgroundColor = new Color(0, 0, 0, 0);
                // A 128x128 texture is rendered for every model each time a pack opens; none are
                // cached, and each is released when the next pack's previews replace it.
                var previewTexture = RuntimePreviewGenerator.GenerateModelPreview(model.Model.transform, 128, 128, false, true);

                // The sprite covers the whole texture with a centred pivot, e.g. the rect
                // (0,0,128,128) for a 128x128 render.
                var icon = Sprite.Create(previewTexture, new Rect(0, 0, previewTexture.width, previewTexture.height),
                    new Vector2(0.5f, 0.5f));
                modelPreview.SetIcon(icon);
                
                // Each closure captures its own model from the foreach, so every preview raises
                // the model it shows. It also clears pack selection.
                modelPreview.OnClick.AddListener(() =>
                {
                    ClosePreviewPanel();

                    modelPackButtons.ForEach(m => m.SetSelected(false));
                    modelPackButtons.ForEach(modelPackButton => modelPackButton.HandleSelect());

                    onModelSelected.Raise(model);
                });
            }

            OpenPreviewPanel();
        }

        private void OpenPreviewPanel()
        {
            // Opens by scaling to 1 over 0.25 s with an overshoot. ClosePreviewPanel scales x to 0
            // over 0.20 s, so the panel folds sideways.
            previewPanel.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
        }

        private void ClosePreviewPanel()
        {
            previewPanel.DOScale(new Vector3(0, 1, 1), 0.20f).SetEase(Ease.InBack);
            modelPackButtons.ForEach(modelPackButton => modelPackButton.HandleSelect());
        }
        
        /// <summary>
        /// Called from UploadModelController. Selection is cleared before ClosePreviewPanel, so its
        /// HandleSelect calls already see no pack selected.
        /// </summary>
        public void ClickOnUploadModel()
        {
            modelPackButtons.ForEach(m => m.SetSelected(false));
            ClosePreviewPanel();
        }
        
        private void ShowCancelButton()
        {
            cancelButton.gameObject.SetActive(true);
        }

        private void HideCancelButton()
        {
            cancelButton.gameObject.SetActive(false);
        }

        private void ShowAdvancedModeConfirmButton()
        {
            advancedModeConfirmButton.gameObject.SetActive(true);
        }

        private void HideAdvancedModeConfirmButton()
        {
            advancedModeConfirmButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// The cancel button is hidden when building ends but not shown when it starts. Placement
        /// events and advanced mode show it.
        /// </summary>
        private void HandleIsBuilding(bool isCurrentlyBuilding)
        {
            if (!isCurrentlyBuilding)
            {
                HideCancelButton();
            }

            // HandleIsObjectSelected writes the same two sidebar flags, so whichever variable
            // changed last decides whether the sidebar is usable.
            sideBarCanvasGroup.interactable = !isCurrentlyBuilding;
            sideBarCanvasGroup.blocksRaycasts = !isCurrentlyBuilding;
        }

        private void OnNewObjectSelectedForDragAndDrop(BuildableObject buildableObject)
        {
            ShowCancelButton();
        }

        private void OnAdvancedModeActiveChanged(bool isActive)
        {
            if (isActive)
            {
                ShowAdvancedModeConfirmButton();
                ShowCancelButton();
            }
            else
            {
                HideAdvancedModeConfirmButton();
                HideCancelButton();
            }
        }

        private void HandleIsObjectSelected(bool isSelected)
        {
            sideBarCanvasGroup.interactable = !isSelected;
            sideBarCanvasGroup.blocksRaycasts = !isSelected;
        }

        private void OnExitButtonClicked()
        {
            gameSceneManager.StartCity();
        }

        private void HandleIsProcessing(bool show)
        {
            if (show)
            {
                // Each true creates a new popup under this transform and replaces the stored
                // reference, so only the latest popup is closed on false.
                currentProcessingPopup = Instantiate(processingPopup, transform);
                currentProcessingPopup.Open();
            }
            else
            {
                currentProcessingPopup?.Close();
                currentProcessingPopup = null;
            }
        }

        private void HandleProgress(float progress)
        {
            // Progress that arrives with no popup open is dropped. The popup prefab must carry a
            // SpinnerProgress component.
            if (currentProcessingPopup == null)
            {
                return;
            }

            currentProcessingPopup.GetComponent<SpinnerProgress>().UpdateProgress(progress);
        }
    }
}
