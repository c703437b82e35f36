// The stand-in's host API for input: press and release keys and mouse buttons, move the pointer, scroll, start, perform or cancel input actions by name, and send the On<Action>(InputValue) messages that PlayerInput sends.
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

namespace StandIn
{
    public static partial class Host
    {
        /// <summary>Presses a key or mouse button, e.g. Keyboard.current.gKey or Mouse.current.leftButton;
        /// it stays pressed until Release, and wasPressedThisFrame holds during the next frame.</summary>
        public static void Press(ButtonControl control)
        {
            if (control is AnyKeyControl) throw new ArgumentException("anyKey follows the other keys: press one of them.");
            control.Press();
        }

        /// <summary>Releases a key or mouse button; wasReleasedThisFrame holds during the next frame.</summary>
        public static void Release(ButtonControl control)
        {
            if (control is AnyKeyControl) throw new ArgumentException("anyKey follows the other keys: release one of them.");
            control.Release();
        }

        /// <summary>Attaches or detaches the keyboard (Keyboard.current is null while detached); Reset attaches it.</summary>
        public static void AttachKeyboard(bool attached) => Keyboard.attached = attached;

        /// <summary>Moves the pointer to a screen position in pixels.</summary>
        public static void MoveMouse(Vector2 position) => Mouse.current.position.value = position;

        /// <summary>Scrolls by delta during the next frame.</summary>
        public static void Scroll(Vector2 delta) => Mouse.current.scroll.value += delta;

        /// <summary>Fires started on every enabled InputAction of that name; returns how many.</summary>
        public static int StartAction(string name, object value = null) => InputAction.FireAll(name, InputActionPhase.Started, value);

        /// <summary>Fires performed on every enabled InputAction of that name; returns how many.</summary>
        public static int PerformAction(string name, object value = null) => InputAction.FireAll(name, InputActionPhase.Performed, value);

        /// <summary>Fires canceled on every enabled InputAction of that name; returns how many.</summary>
        public static int CancelAction(string name, object value = null) => InputAction.FireAll(name, InputActionPhase.Canceled, value);

        /// <summary>Sends On&lt;action&gt;(InputValue) to the scripts of target, as PlayerInput does:
        /// e.g. ("Move", new Vector2(0, 1)), ("Jump", true), ("Jump", false), ("Zoom", 120f).</summary>
        public static void SendInput(GameObject target, string action, object value) => target.SendMessage("On" + action.Replace(" ", ""), new InputValue(value), SendMessageOptions.DontRequireReceiver);
    }
}
