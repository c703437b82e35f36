/*
 * Exposes a toggle's value-changed event for other code to subscribe to; the label is only
 * serialized here.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TorneZa.UI {
    public class ParentModelPackToggle : MonoBehaviour {
        [SerializeField] private Toggle toggle;
        public Toggle.ToggleEvent OnValueChanged => toggle.onValueChanged;
        [SerializeField] private TMPro.TextMeshProUGUI label;
    }
}
