/*
 * Asset whose two methods set Unity's Cursor.lockState: Locked confines and hides the cursor, None
 * releases it.
 */
using UnityEngine;

namespace Core
{
    [CreateAssetMenu(fileName = "CursorManager", menuName = "Ultraverse/CursorManager")]
    public class CursorManager : BaseScriptableObject
    {
        [SerializeField] private Texture2D cursorTexture;

        private void OnEnable()
        {
        }

        public void LockCursor() => Cursor.lockState = CursorLockMode.Locked;
        public void UnLockCursor() => Cursor.lockState = CursorLockMode.None;
    }
}
