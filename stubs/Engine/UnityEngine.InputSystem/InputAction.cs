// Stand-in for the Input System's InputAction, its CallbackContext and the InputValue of the On<Action>(InputValue) messages: an action fires started, performed and canceled when the host starts, performs or cancels the enabled actions of its name, with the value the host gives.
using System;
using System.Collections.Generic;
using System.Globalization;
using StandIn;

namespace UnityEngine.InputSystem
{
    internal enum InputActionPhase
    {
        Waiting,
        Started,
        Performed,
        Canceled
    }

    [Serializable]
    public class InputAction
    {
        private static readonly List<InputAction> enabledActions = new List<InputAction>();

        [SerializeField] private string actionName = "";
        private InputActionPhase phase;

        static InputAction()
        {
            Loop.Reset += () => enabledActions.Clear();
        }

        /// <summary>For the serializer: an action field left empty.</summary>
        private InputAction()
        {
        }

        public InputAction(string name)
        {
            actionName = name ?? "";
        }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public string name => actionName;

        public bool enabled => enabledActions.Contains(this);

        public void Enable()
        {
            if (!enabled) enabledActions.Add(this);
        }

        /// <summary>Disabling an action in progress cancels it.</summary>
        public void Disable()
        {
            if (!enabled) return;
            if (phase == InputActionPhase.Started || phase == InputActionPhase.Performed) Fire(InputActionPhase.Canceled, null);
            enabledActions.Remove(this);
            phase = InputActionPhase.Waiting;
        }

        /// <summary>Fires the phase on every enabled action of that name; returns how many it reached.</summary>
        internal static int FireAll(string name, InputActionPhase phase, object value)
        {
            int count = 0;
            foreach (InputAction action in enabledActions.ToArray())
            {
                if (action.actionName != name || !action.enabled) continue;
                action.Fire(phase, value);
                count++;
            }
            return count;
        }

        private void Fire(InputActionPhase newPhase, object value)
        {
            phase = newPhase;
            var context = new CallbackContext(newPhase, value);
            Action<CallbackContext> handlers = newPhase == InputActionPhase.Started ? started : newPhase == InputActionPhase.Performed ? performed : canceled;
            try
            {
                handlers?.Invoke(context);
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
            if (newPhase == InputActionPhase.Canceled) phase = InputActionPhase.Waiting;
        }

        public struct CallbackContext
        {
            private readonly InputActionPhase phase;
            private readonly object value;

            internal CallbackContext(InputActionPhase phase, object value)
            {
                this.phase = phase;
                this.value = value;
            }

            public bool started => phase == InputActionPhase.Started;

            public bool canceled => phase == InputActionPhase.Canceled;

            public TValue ReadValue<TValue>() where TValue : struct => InputValue.Read<TValue>(value);
        }
    }

    /// <summary>The value PlayerInput sends with an On<Action> message.</summary>
    public class InputValue
    {
        private readonly object value;

        internal InputValue(object value)
        {
            this.value = value;
        }

        /// <summary>A button's value at or past the press point (0.5), or true.</summary>
        public bool isPressed => Get<float>() >= 0.5f;

        public TValue Get<TValue>() where TValue : struct => Read<TValue>(value);

        /// <summary>No value reads as the default; a number reads as another number type; any other mismatch throws as the engine does.</summary>
        internal static TValue Read<TValue>(object value) where TValue : struct
        {
            switch (value)
            {
                case null:
                    return default;
                case TValue typed:
                    return typed;
                case IConvertible convertible when typeof(TValue).IsPrimitive:
                    return (TValue)convertible.ToType(typeof(TValue), CultureInfo.InvariantCulture);
            }
            throw new InvalidOperationException("Cannot read value of type '" + typeof(TValue).Name + "' from an input of type '" + value.GetType().Name + "'");
        }
    }
}
