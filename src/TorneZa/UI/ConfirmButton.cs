/*
 * Confirm control that raises confirmAction and sets isAdvancedModeActive to false on click. It
 * plays the same slide-up-and-grow entry animation each time it is enabled, and unlike the cancel
 * button it has no keyboard shortcut.
 */
using DG.Tweening;
using ScriptableObjects;
using UnityEngine;
using UnityEngine.UI;

namespace TorneZa.UI {
    public class ConfirmButton : MonoBehaviour {
        [SerializeField] private Button button;
        [SerializeField] private ActionEvent confirmAction;
        [SerializeField] private BoolVariable isAdvancedModeActive;

        void OnEnable() {
            button.onClick.AddListener(OnButtonClicked);
            transform.DOMove(transform.position, 0.5f).From(new Vector3(transform.position.x,
                transform.position.y - 200f,
                transform.position.z)).SetEase(Ease.OutBounce);
            transform.DOScale(Vector3.one, 0.5f).From(Vector3.zero).SetEase(Ease.OutBounce);
        }

        private void OnDisable() {
            // Removing the listener on disable keeps repeated enables from adding duplicate click
            // handlers.
            button.onClick.RemoveListener(OnButtonClicked);
        }

        void OnButtonClicked() {
            confirmAction.Raise();
            isAdvancedModeActive.SetValue(false);
        }
    }
}
