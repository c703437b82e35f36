/*
 * Animated on/off switch bound to a BoolVariable. Enabling it draws the current value and
 * subscribes. Clicking flips the variable, and the redraw happens through the change event rather
 * than in the click handler. The first UpdateSwitch sets colours and handle position instantly and
 * marks the switch initialized. Later calls tween over 0.2 seconds and only when the value differs
 * from previousValue. isInitialized stays true across disable and enable, so a value changed while
 * disabled is animated on re-enable.
 */
using DG.Tweening;
using ScriptableObjects;
using UnityEngine;
using UnityEngine.UI;

namespace TorneZa.UI {
    public class Switch : MonoBehaviour {
        /// <summary>
        /// Defaults that can be overridden in the Inspector.
        /// </summary>
        [SerializeField] Color backgroundColorDisabled = new Color(0.5f, 0.5f, 0.5f);
        [SerializeField] Color handleColorDisabled = new Color(0.7f, 0.7f, 0.7f);
        [SerializeField] Color backgroundColorEnabled = new Color(0.2f, 0.7f, 0.2f);
        [SerializeField] Color handleColorEnabled = new Color(0.2f, 0.5f, 0.2f);
        [SerializeField] private Image background;
        [SerializeField] private Image handle;
        [SerializeField] private Button button;
        [SerializeField] private RectTransform handleEnabledPosition;
        [SerializeField] private RectTransform handleDisabledPosition;
        [SerializeField] private BoolVariable boolVariable;
        private bool isInitialized;
        private bool previousValue;

        private void OnEnable() {
            UpdateSwitch(boolVariable.Value);
            boolVariable.OnValueChanged += UpdateSwitch;
            button.onClick.AddListener(ToggleSwitch);
        }

        private void OnDisable() {
            boolVariable.OnValueChanged -= UpdateSwitch;
            button.onClick.RemoveListener(ToggleSwitch);
        }

        private void UpdateSwitch(bool value) {
            if (isInitialized) {
                // If the event fires with the value already shown, no tween starts.
                if (previousValue != value) {
                    background.DOColor(value ? backgroundColorEnabled : backgroundColorDisabled, 0.2f);
                    handle.DOColor(value ? handleColorEnabled : handleColorDisabled, 0.2f);
                    // Moves the handle in world space to the marker transform's position.
                    handle.transform.DOMove(value ? handleEnabledPosition.position : handleDisabledPosition.position,
                        0.2f);
                }

                previousValue = value;
                return;
            }

            background.color = value ? backgroundColorEnabled : backgroundColorDisabled;
            handle.color = value ? handleColorEnabled : handleColorDisabled;
            handle.transform.position = value ? handleEnabledPosition.position : handleDisabledPosition.position;
            isInitialized = true;
            previousValue = value;
        }

        private void ToggleSwitch() {
            // Does not redraw itself; the visuals change only when UpdateSwitch runs from
            // OnValueChanged.
            boolVariable.SetValue(!boolVariable.Value);
        }
    }
}
