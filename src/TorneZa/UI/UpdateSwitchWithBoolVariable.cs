/*
 * Binds a slider used as an on/off switch to a BoolVariable in both directions. The variable sets
 * the slider to 1 or 0, and any slider value above 0 sets the variable true. On enable the slider
 * is synced before the slider listener is added, so that first sync is not written back.
 */
using ScriptableObjects;

using UnityEngine;
using UnityEngine.UI;

namespace TorneZa.UI
{
    public class UpdateSwitchWithBoolVariable : MonoBehaviour
    {
        [SerializeField] private Slider switchSlider;
        [SerializeField] private BoolVariable boolVariable;

        private void OnEnable()
        {
            UpdateSliderValue(boolVariable.Value);
            switchSlider.onValueChanged.AddListener(OnSwitchValueChanged);
            boolVariable.OnValueChanged += UpdateSliderValue;
        }

        private void OnDisable()
        {
            switchSlider.onValueChanged.RemoveListener(OnSwitchValueChanged);
            boolVariable.OnValueChanged -= UpdateSliderValue;
        }

        private void UpdateSliderValue(bool value)
        {
            switchSlider.value = value ? 1 : 0;
        }
        
        private void OnSwitchValueChanged(float value)
        {
            boolVariable.SetValue(value > 0);
        }
    }
}
