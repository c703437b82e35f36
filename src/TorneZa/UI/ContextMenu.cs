/*
 * Context menu instance that wires its buttons to events. Delete and place-again raise plain
 * ActionEvents, while move, rotate and scale raise onAdvancedAction with the matching
 * AdvanceModeActionType. Awake also starts a scale tween to full size; SpawnContextMenu sets the
 * scale to zero right after instantiating the menu.
 */
using TorneZa.Advanced;
using DG.Tweening;
using ScriptableObjects;
using UnityEngine;
using UnityEngine.UI;

namespace TorneZa.UI {
    public class ContextMenu : MonoBehaviour {
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private Button deleteButton, placeAgainButton;
        [SerializeField] private Button advancedMoveButton, advancedRotateButton, advancedScaleButton;
        [SerializeField] private ActionEvent onDeleteClicked;
        [SerializeField] private ActionEvent onPlaceAgainClicked;
        [SerializeField] private AdvanceModeActionTypeEvent onAdvancedAction;

        /// <summary>
        /// Exposed so SpawnContextMenu can read size and pivot when keeping the menu on screen.
        /// </summary>
        public RectTransform RectTransform => rectTransform;

        private void Awake() {
            transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
            deleteButton.onClick.AddListener(onDeleteClicked.Raise);
            placeAgainButton.onClick.AddListener(onPlaceAgainClicked.Raise);
            advancedMoveButton.onClick.AddListener(() => onAdvancedAction.Raise(AdvanceModeActionType.Move));
            advancedRotateButton.onClick.AddListener(() => onAdvancedAction.Raise(AdvanceModeActionType.Rotate));
            advancedScaleButton.onClick.AddListener(() => onAdvancedAction.Raise(AdvanceModeActionType.Scale));
        }

        private void OnDestroy() {
            // Kills any tween still running on this transform so it does not keep targeting a
            // destroyed object.
            transform.DOKill();
        }
    }
}
