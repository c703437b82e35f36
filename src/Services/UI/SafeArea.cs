/*
 * Fits a RectTransform to the device's safe area once, at Start. It turns the pixel corners of
 * Screen.safeArea into anchor fractions of the canvas pixel size.
 */
using UnityEngine;

namespace Services.UI
{
    [RequireComponent(typeof(Canvas))]
    public class SafeArea : MonoBehaviour
    {
        [SerializeField] private Canvas canvas;
        [SerializeField] private RectTransform safeAreaTransform;

        void Start()
        {
            ApplySafeArea();
        }
        private void ApplySafeArea()
        {
            if (safeAreaTransform == null)
            {
                return;
            }
            Rect safeArea = Screen.safeArea;
            Vector2 anchorMin = safeArea.position;
            Vector2 anchorMax = safeArea.position + safeArea.size;

            // A 1080×2340 canvas with a safe area at (0, 90) of size 1080×2160 gives anchors from
            // (0, 0.038) to (1, 0.962). This runs only once, so later changes to resolution or
            // orientation are not applied.
            anchorMin.x /= canvas.pixelRect.width;
            anchorMin.y /= canvas.pixelRect.height;
            anchorMax.x /= canvas.pixelRect.width;
            anchorMax.y /= canvas.pixelRect.height;

            safeAreaTransform.anchorMin = anchorMin;
            safeAreaTransform.anchorMax = anchorMax;
        }
    }
}
