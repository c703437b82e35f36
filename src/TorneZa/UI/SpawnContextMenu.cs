/*
 * Keeps at most one context menu, placed at a world point held in a Vector3Variable. Each change
 * of that variable destroys the current menu. The value (-1,-1,-1) means only close it. Any other
 * value is projected to screen space, and a new menu is instantiated under spawnParent at that
 * point with zero scale, then shifted so it fits inside the screen. The variable is listened to
 * only while this component is enabled.
 */
using ScriptableObjects;
using UnityEngine;

namespace TorneZa.UI {
    public class SpawnContextMenu : MonoBehaviour {
        [SerializeField] private ContextMenu contextMenuPrefab;
        [SerializeField] private Transform spawnParent;
        [SerializeField] private Vector3Variable placeToSpawnContextMenu;
        /// <summary>
        /// Sentinel meaning "close the menu and spawn none"; a real point at exactly (-1,-1,-1)
        /// cannot open a menu.
        /// </summary>
        private Vector3 DestroyContextMenuPosition => Vector3.one * -1;
        private Camera mainCamera;
        private ContextMenu currentContextMenu;

        void Awake() {
            // Cached once; later projections use this camera even if the tagged main camera
            // changes.
            mainCamera = Camera.main;
        }

        private void OnEnable() {
            placeToSpawnContextMenu.OnValueChanged += OnPlaceToSpawnContextMenuChanged;
        }

        private void OnDisable() {
            placeToSpawnContextMenu.OnValueChanged -= OnPlaceToSpawnContextMenuChanged;
        }

        private void OnPlaceToSpawnContextMenuChanged(Vector3 value) {
            if (currentContextMenu)
                Destroy(currentContextMenu.gameObject);

            if (value == DestroyContextMenuPosition) {
                return;
            }

            // The screen point is in pixels; converting to Vector2 drops the depth in z.
            Vector2 spawnPos = mainCamera.WorldToScreenPoint(value);
            currentContextMenu = Instantiate(contextMenuPrefab, spawnParent);
            currentContextMenu.transform.position = spawnPos;
            // Zero scale is the starting point for ContextMenu's grow tween.
            currentContextMenu.transform.localScale = Vector3.zero;

            MoveToScreenPosition(currentContextMenu.RectTransform);
        }

        /// <summary>
        /// Measures edges from pos, pivot and sizeDelta, unscaled, so the clamp uses the menu's
        /// full size even though its scale is zero at this moment. Example: screen width 1920, x
        /// 1850, pivot 0.5 and width 200 give a right edge of 1950 and an offset of -30, moving x
        /// to 1820. With x 50 the left edge is -50, giving an offset of +50. The right edge is
        /// checked before the left, and the top before the bottom.
        /// </summary>
        void MoveToScreenPosition(RectTransform rectTransform) {
            Vector2 _pos = rectTransform.position;
            Vector2 _size = rectTransform.sizeDelta;
            Vector2 _pivot = rectTransform.pivot;

            float _screenWidth = Screen.width;
            float _screenHeight = Screen.height;
            float _xOffset = 0.0f;
            float _yOffset = 0.0f;

            // Check Right
            if (_pos.x + (1 - _pivot.x) * _size.x > _screenWidth)
                _xOffset = _screenWidth - (_pos.x + (1 - _pivot.x) * _size.x);
            // Check Left
            else if (_pos.x - _pivot.x * _size.x < 0)
                _xOffset = -(_pos.x - (_pivot.x) * _size.x);

            // Check Top
            if (_pos.y + (1 - _pivot.y) * _size.y > _screenHeight)
                _yOffset = _screenHeight - (_pos.y + (1 - _pivot.y) * _size.y);
            // Check Bottom
            else if (_pos.y - _pivot.y * _size.y < 0)
                _yOffset = -(_pos.y - (_pivot.y) * _size.y);

            // Adds both offsets in one move; zero means that axis already fits.
            rectTransform.position += new Vector3(_xOffset, _yOffset);
        }
    }
}
