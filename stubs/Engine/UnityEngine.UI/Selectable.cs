// Stand-in for UnityEngine.UI's Selectable, Button, Toggle, ToggleGroup and Slider: a left click
// (through the event system) clicks a button or flips a toggle when interactable; a toggle group
// keeps at most one toggle on (and one always on unless allowSwitchOff); a slider's value stays
// between minValue and maxValue (whole numbers when asked); each raises its event on a change.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        /// <summary>The target graphic as an Image (the graphic on the same object unless one was set).</summary>
        public Image image
        {
            get => m_TargetGraphic as Image;
            set => m_TargetGraphic = value;
        }

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        /// <summary>Interactable, and no enabled CanvasGroup above it forbids interaction.</summary>
        public bool IsInteractable() => m_Interactable && CanvasGroup.Allows(gameObject, false);

        /// <summary>A left press selects it in the current event system.</summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            // This stub keeps no navigation mode, so an allowed left press always selects the
            // object; Unity skips selection when navigation is set to None.
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            EventSystem eventSystem = EventSystem.current;
            if (eventSystem != null && !eventSystem.alreadySelecting) eventSystem.SetSelectedGameObject(gameObject);
        }

        internal override void OnStandInAwake()
        {
            if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
        }

        /// <summary>
        /// Empty in this stub; Unity's Selectable changes its selection state here and runs its
        /// colour, sprite or animation transition.
        /// </summary>
        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }

    /// <summary>
    /// Unlike Unity's Button, this one handles no submit event, so only a left click invokes
    /// onClick.
    /// </summary>
    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            set => Set(value, true);
        }

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                if (m_Group != null) m_Group.toggles.Remove(this);
                m_Group = value;
                if (value == null) return;
                if (isActiveAndEnabled) value.Register(this);
                if (m_IsOn && InGroup()) value.TurnOthersOff(this, true);
            }
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        private bool InGroup() => m_Group != null && m_Group.isActiveAndEnabled && IsActive();

        private void Set(bool value, bool notify)
        {
            // Switching off the last on toggle of a group that disallows switch-off returns here
            // with no event; Unity also keeps that toggle on, but still invokes onValueChanged
            // with true.
            if (!value && m_IsOn && InGroup() && !m_Group.allowSwitchOff && !m_Group.toggles.Any(t => t != this && t.m_IsOn)) return;
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (value && InGroup()) m_Group.TurnOthersOff(this, notify);
            if (notify) onValueChanged.Invoke(value);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        internal override void OnStandInEnable()
        {
            if (m_Group == null) return;
            m_Group.Register(this);
            if (m_IsOn && InGroup()) m_Group.TurnOthersOff(this, true);
        }

        internal override void OnStandInDisable() => m_Group?.toggles.Remove(this);
    }

    /// <summary>
    /// Unlike Unity's ToggleGroup, which turns its first toggle on when enabled or started with
    /// none on and switch-off disallowed, this one leaves them all off.
    /// </summary>
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        internal readonly List<Toggle> toggles = new List<Toggle>();

        public bool allowSwitchOff
        {
            get => m_AllowSwitchOff;
            set => m_AllowSwitchOff = value;
        }

        internal void Register(Toggle toggle)
        {
            if (!toggles.Contains(toggle)) toggles.Add(toggle);
        }

        internal void TurnOthersOff(Toggle on, bool notify)
        {
            foreach (Toggle toggle in toggles.ToArray())
            {
                if (toggle == on || !toggle.isOn) continue;
                if (notify) toggle.isOn = false;
                else toggle.SetIsOnWithoutNotify(false);
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public float minValue
        {
            get => m_MinValue;
            set
            {
                m_MinValue = value;
                Set(m_Value, true);
            }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                m_MaxValue = value;
                Set(m_Value, true);
            }
        }

        public bool wholeNumbers
        {
            get => m_WholeNumbers;
            set
            {
                m_WholeNumbers = value;
                Set(m_Value, true);
            }
        }

        public float value
        {
            get => m_Value;
            set => Set(value, true);
        }

        private void Set(float input, bool notify)
        {
            float clamped = Mathf.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) clamped = Mathf.Round(clamped);
            if (clamped == m_Value) return;
            m_Value = clamped;
            if (notify) m_OnValueChanged.Invoke(clamped);
        }
    }
}
