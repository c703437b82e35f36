/*
 * Cancel control that raises cancelAction and sets isBuilding to false, either on a button click
 * or when Escape is pressed while the component is enabled. Each time it is enabled it bounces in
 * from 200 units below and from zero scale.
 */
using DG.Tweening;
using ScriptableObjects;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace TorneZa.UI {
    public class CancelButton : MonoBehaviour {
        [SerializeField] private Button button;
        [SerializeField] private ActionEvent cancelAction;
        [SerializeField] private BoolVariable isBuilding;

        void OnEnable() {
            button.onClick.AddListener(OnButtonClicked);
            // The target is the current position, and From starts the tween 200 units lower, so
            // the button slides up into place.
            transform.DOMove(transform.position, 0.5f).From(new Vector3(transform.position.x,
                transform.position.y - 200f,
                transform.position.z)).SetEase(Ease.OutBounce);
            transform.DOScale(Vector3.one, 0.5f).From(Vector3.zero).SetEase(Ease.OutBounce);
        }

        private void OnDisable() {
            button.onClick.RemoveListener(OnButtonClicked);
        }

        void OnButtonClicked() {
            cancelAction.Raise();
            isBuilding.SetValue(false);
        }

        private void Update() {
            // Keyboard.current is null when no keyboard is present; because Update runs only while
            // enabled, Escape cancels only while this button is active.
            if (Keyboard.current != null && Keyboard.current.escapeKey.wasPressedThisFrame) {
                cancelAction.Raise();
                isBuilding.SetValue(false);
            }
        }
    }
}
