/*
 * Generic value asset that notifies subscribers through OnValueChanged. Whenever the asset is
 * enabled, the value is reset to defaultValue or to the type's default, so the serialized Value
 * does not carry over. SetValue notifies on every call, even when the value is unchanged.
 */
using System;
using UnityEngine;

namespace ScriptableObjects.Base
{
    public class VariableScriptableObject<T> : ScriptableObject
    {
        [field: SerializeField]
        public T Value { get; private set; }
        [SerializeField]
        private bool setDefaultValueOnEnable = false;
        [SerializeField]
        private T defaultValue;

        public event Action<T> OnValueChanged;

        private void OnEnable()
        {
            if (setDefaultValueOnEnable)
            {
                SetValue(defaultValue);
            }
            else
            {
                SetValue(default);
            }
        }

        public void SetValue(T value)
        {
            Value = value;
            OnValueChanged?.Invoke(value);
        }
    }
}
