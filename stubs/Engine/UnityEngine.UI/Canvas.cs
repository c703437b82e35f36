// Stand-in for UnityEngine.Canvas and CanvasGroup: a root screen-space canvas covers the screen
// (Screen.width x Screen.height, in pixels); a canvas group's alpha, interactable and blocksRaycasts
// apply to everything under it.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;

        public RenderMode renderMode
        {
            get => m_RenderMode;
            set => m_RenderMode = value;
        }

        /// <summary>The screen area the canvas draws to, in pixels.</summary>
        public Rect pixelRect => new Rect(0f, 0f, Screen.width, Screen.height);

        internal override void OnStandInEnable()
        {
            if (m_RenderMode == RenderMode.WorldSpace || !(transform is RectTransform rectTransform)) return;
            if (transform.parent != null && transform.parent.GetComponentInParent<Canvas>(true) != null) return;
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.zero;
            rectTransform.pivot = new Vector2(0.5f, 0.5f);
            rectTransform.sizeDelta = new Vector2(Screen.width, Screen.height);
            rectTransform.localScale = Vector3.one;
            rectTransform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;

        public float alpha
        {
            get => m_Alpha;
            set => m_Alpha = Mathf.Clamp01(value);
        }

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public bool blocksRaycasts
        {
            get => m_BlocksRaycasts;
            set => m_BlocksRaycasts = value;
        }

        /// <summary>Whether every enabled canvas group on the object and its parents allows interaction (or raycasts).</summary>
        internal static bool Allows(GameObject gameObject, bool raycasts)
        {
            foreach (CanvasGroup group in gameObject.GetComponentsInParent<CanvasGroup>(true))
            {
                if (group.enabled && !(raycasts ? group.m_BlocksRaycasts : group.m_Interactable)) return false;
            }
            return true;
        }
    }
}
