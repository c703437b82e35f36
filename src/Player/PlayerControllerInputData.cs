/*
 * Stores the latest values from Input System messages and derives movement and look decisions from
 * them in two modes. With the cursor locked, the mouse turns the view and any move input walks
 * forward along the body look vector. With it unlocked, only vertical move input walks and
 * horizontal input turns the camera. Disable makes IsMoving and IsLooking return false and stops
 * new run and jump presses.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace Player
{
    public class PlayerControllerInputData : MonoBehaviour
    {
        public Vector2 MoveDirection { get; private set; } = Vector2.zero;
        public Vector2 LookDelta { get; private set; } = Vector2.zero;
        public bool CursorLocked { get; private set; } = false;
        public bool Running { get; private set; }
        public bool FreeMoving { get; private set; } = false;
        public bool Jumping { get; private set; } = false;

        private bool disabled = false;

        /// <summary>
        /// Example: locked with move (1,0) returns true. Unlocked with (1,0) returns false, because
        /// only y counts, and IsLooking treats that input as turning.
        /// </summary>
        public bool IsMoving()
        {
            if (disabled)
                return false;

            if (CursorLocked && FreeMoving)
                return true;

            if (CursorLocked && MoveDirection != Vector2.zero)
                return true;

            if (MoveDirection.y != 0)
                return true;

            return false;
        }

        public bool IsLooking()
        {
            if (disabled)
                return false;

            if (CursorLocked && LookDelta != Vector2.zero)
                return true;

            // When unlocked, purely sideways input counts as looking rather than moving.
            if (!CursorLocked && MoveDirection.y == 0 && MoveDirection.x != 0)
                return true;

            return false;
        }

        /// <summary>
        /// When locked and not free-moving, the body faces the move input, so (1,0) faces right.
        /// Otherwise it faces forward.
        /// </summary>
        public Vector3 BodyLookVector()
        {
            if (CursorLocked && MoveDirection != Vector2.zero && FreeMoving == false)
                return new Vector3(MoveDirection.x, 0, MoveDirection.y);
            else
                return Vector3.forward;
        }

        public float CameraLookDelta()
        {
            // When unlocked, horizontal move input turns the camera, scaled by 15: x = -1 gives
            // -15.
            if (!CursorLocked)
                return MoveDirection.x * 15;

            return LookDelta.x;
        }

        public float MoveDirectionY()
        {
            // When locked and moving, the body has already turned toward the input, so the forward
            // amount is always 1. Otherwise it is the raw y.
            if (CursorLocked && (MoveDirection != Vector2.zero || FreeMoving))
                return 1;

            return MoveDirection.y;
        }

        #region InputActions
        private void OnMove(InputValue value)
        {
            MoveDirection = value.Get<Vector2>();
        }

        private void OnLook(InputValue value)
        {
            LookDelta = value.Get<Vector2>();
        }

        private void OnLock(InputValue value)
        {
            CursorLocked = value.isPressed;
        }

        private void OnRun(InputValue value)
        {
            // A press while disabled is stored as false. A true value set earlier stays until the
            // next run message.
            Running = !disabled && value.isPressed;
        }

        private void OnMouseMove(InputValue value)
        {
            FreeMoving = value.isPressed;
        }

        private void OnJump(InputValue value)
        {
            Jumping = !disabled && value.isPressed;
        }
        #endregion
        /// <summary>
        /// Enable and Disable only flip the flag; the stored input values are kept.
        /// </summary>
        public void Enable()
        {
            disabled = false;
        }

        public void Disable()
        {
            disabled = true;
        }
    }
}
