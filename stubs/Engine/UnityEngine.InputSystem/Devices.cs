// Stand-in for the Input System's Keyboard.current and Mouse.current with the controls src reads: a key or button is pressed from the host's press until its release; wasPressedThisFrame, wasReleasedThisFrame and the scroll last for the one frame after the host's change.
using System.Linq;
using StandIn;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        private bool pressed;
        private bool pressedThisFrame;
        private bool releasedThisFrame;

        public virtual bool isPressed => pressed;

        public virtual bool wasPressedThisFrame => pressedThisFrame;

        public virtual bool wasReleasedThisFrame => releasedThisFrame;

        internal void Press()
        {
            if (pressed) return;
            pressed = true;
            pressedThisFrame = true;
        }

        internal void Release()
        {
            if (!pressed) return;
            pressed = false;
            releasedThisFrame = true;
        }

        internal void EndFrame()
        {
            pressedThisFrame = false;
            releasedThisFrame = false;
        }

        internal void Clear()
        {
            pressed = false;
            EndFrame();
        }
    }

    public class KeyControl : ButtonControl
    {
    }

    /// <summary>Follows the keyboard's keys: pressed while any of them is.</summary>
    public class AnyKeyControl : ButtonControl
    {
        private readonly KeyControl[] keys;

        internal AnyKeyControl(KeyControl[] keys)
        {
            this.keys = keys;
        }

        public override bool isPressed => keys.Any(k => k.isPressed);

        public override bool wasPressedThisFrame => keys.Any(k => k.wasPressedThisFrame);

        public override bool wasReleasedThisFrame => !isPressed && keys.Any(k => k.wasReleasedThisFrame);
    }

    public class Vector2Control
    {
        internal Vector2 value;

        public Vector2 ReadValue() => value;
    }
}

namespace UnityEngine.InputSystem
{
    public class Keyboard
    {
        static Keyboard()
        {
            Loop.AfterFrame += () =>
            {
                foreach (KeyControl key in device.keys) key.EndFrame();
            };
            Loop.Reset += () =>
            {
                foreach (KeyControl key in device.keys) key.Clear();
                attached = true;
            };
        }

        private Keyboard()
        {
            // Only these keys exist here; the Input System's Keyboard has a control for every key,
            // and its anyKey follows them all.
            keys = new[] { aKey, dKey, eKey, gKey, sKey, wKey, enterKey, numpadEnterKey, escapeKey, leftCtrlKey, rightCtrlKey, upArrowKey, downArrowKey, leftArrowKey, rightArrowKey };
            anyKey = new AnyKeyControl(keys);
        }

        private readonly KeyControl[] keys;

        private static readonly Keyboard device = new Keyboard();

        /// <summary>Set by the host; with no keyboard attached, current is null.</summary>
        internal static bool attached = true;

        public static Keyboard current => attached ? device : null;

        public AnyKeyControl anyKey { get; }

        public KeyControl aKey { get; } = new KeyControl();

        public KeyControl dKey { get; } = new KeyControl();

        public KeyControl eKey { get; } = new KeyControl();

        public KeyControl gKey { get; } = new KeyControl();

        public KeyControl sKey { get; } = new KeyControl();

        public KeyControl wKey { get; } = new KeyControl();

        public KeyControl enterKey { get; } = new KeyControl();

        public KeyControl numpadEnterKey { get; } = new KeyControl();

        public KeyControl escapeKey { get; } = new KeyControl();

        public KeyControl leftCtrlKey { get; } = new KeyControl();

        public KeyControl rightCtrlKey { get; } = new KeyControl();

        public KeyControl upArrowKey { get; } = new KeyControl();

        public KeyControl downArrowKey { get; } = new KeyControl();

        public KeyControl leftArrowKey { get; } = new KeyControl();

        public KeyControl rightArrowKey { get; } = new KeyControl();
    }

    public class Mouse
    {
        static Mouse()
        {
            Loop.AfterFrame += () => current.EndFrame();
            Loop.Reset += () =>
            {
                current.EndFrame();
                current.position.value = Vector2.zero;
                foreach (ButtonControl button in current.buttons) button.Clear();
            };
        }

        private Mouse()
        {
            buttons = new[] { leftButton, rightButton, middleButton };
        }

        private readonly ButtonControl[] buttons;

        /// <summary>
        /// Never null here; the Input System gives null when no mouse is present.
        /// </summary>
        public static Mouse current { get; } = new Mouse();

        /// <summary>The pointer in screen pixels, kept until the host moves it.</summary>
        public Vector2Control position { get; } = new Vector2Control();

        /// <summary>The scroll of this frame.</summary>
        public Vector2Control scroll { get; } = new Vector2Control();

        public ButtonControl leftButton { get; } = new ButtonControl();

        public ButtonControl rightButton { get; } = new ButtonControl();

        public ButtonControl middleButton { get; } = new ButtonControl();

        private void EndFrame()
        {
            scroll.value = Vector2.zero;
            foreach (ButtonControl button in buttons) button.EndFrame();
        }
    }
}
