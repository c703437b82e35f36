/*
 * Locks the cursor while the lock input reports pressed and unlocks it otherwise, through the
 * shared cursor manager.
 */
using Core;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Player
{
    public class PlayerLockCursor : MonoBehaviour
    {
        [SerializeField]
        private CursorManager cursorManager;
        /// <summary>
        /// Receives the lock input's value; a press locks the cursor, and any value not reported as
        /// pressed unlocks it.
        /// </summary>
        private void OnLock(InputValue value)
        {
            if (value.isPressed)
            {
                cursorManager.LockCursor();
            }
            else
            {
                cursorManager.UnLockCursor();
            }
        }
    }
}
