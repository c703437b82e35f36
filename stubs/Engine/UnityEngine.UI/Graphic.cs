// Stand-in for UnityEngine.UI.Graphic and Image: nothing is drawn; a graphic keeps its colour and its
// material (the shared default UI material when none is set), an image its sprite, fill amount (0 to 1)
// and alpha hit-test threshold.
using StandIn;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material defaultMaterial;

        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;

        static Graphic()
        {
            Loop.Reset += () => defaultMaterial = null;
        }

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        /// <summary>The graphic's material, or the default UI material that every graphic without one shares.</summary>
        public Material material
        {
            get
            {
                if (m_Material != null) return m_Material;
                return defaultMaterial ??= new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
            }
            set => m_Material = value;
        }

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private float m_AlphaHitTestMinimumThreshold;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }

        /// <summary>The alpha a sprite's pixel needs to take a click (kept; the stand-in reads no pixels).</summary>
        public float alphaHitTestMinimumThreshold
        {
            get => m_AlphaHitTestMinimumThreshold;
            set => m_AlphaHitTestMinimumThreshold = value;
        }
    }
}
