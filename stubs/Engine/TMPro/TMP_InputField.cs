// Stand-in for TextMesh Pro's input field: setting text raises onValueChanged when it changes;
// being selected in the event system focuses the field and raises onSelect, being deselected
// unfocuses it and raises onDeselect; ActivateInputField focuses and selects it.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Stands in for TextMesh Pro's input field, keeping text, focus and the change and selection
    /// events. Focus is set at once, while TMP's ActivateInputField waits for the next update;
    /// DeactivateInputField ignores clearSelection.
    /// </summary>
    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SelectionEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = "";
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SelectionEvent m_OnSelect = new SelectionEvent();
        [SerializeField] private SelectionEvent m_OnDeselect = new SelectionEvent();

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (value == m_Text) return;
                m_Text = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        public OnChangeEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public SelectionEvent onSelect
        {
            get => m_OnSelect;
            set => m_OnSelect = value;
        }

        public SelectionEvent onDeselect
        {
            get => m_OnDeselect;
            set => m_OnDeselect = value;
        }

        /// <summary>Whether the field takes the keyboard's input.</summary>
        public bool isFocused { get; private set; }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            isFocused = true;
            EventSystem eventSystem = EventSystem.current;
            if (eventSystem != null && eventSystem.currentSelectedGameObject != gameObject && !eventSystem.alreadySelecting) eventSystem.SetSelectedGameObject(gameObject);
        }

        public void DeactivateInputField(bool clearSelection = false) => isFocused = false;

        public override void OnSelect(BaseEventData eventData)
        {
            m_OnSelect.Invoke(m_Text);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            m_OnDeselect.Invoke(m_Text);
        }
    }
}
