// Stand-in for UnityEngine.UI.ScrollRect: normalizedPosition reads and moves the content inside the
// viewport (0 shows its left or bottom edge, 1 its right or top edge); no dragging or inertia.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's ScrollRect, this one takes no scroll-wheel or drag events and drives no
    /// scrollbars, so the content moves only when normalizedPosition is set.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;

        public Vector2 normalizedPosition
        {
            get => new Vector2(GetNormalized(0), GetNormalized(1));
            set
            {
                SetNormalized(value.x, 0);
                SetNormalized(value.y, 1);
            }
        }

        private RectTransform View => m_Viewport != null ? m_Viewport : transform as RectTransform;

        /// <summary>The content's rect corners in the viewport's space.</summary>
        private void ContentInView(out Vector2 min, out Vector2 max)
        {
            Rect rect = m_Content.rect;
            Vector3 a = View.InverseTransformPoint(m_Content.TransformPoint(new Vector3(rect.xMin, rect.yMin, 0f)));
            Vector3 b = View.InverseTransformPoint(m_Content.TransformPoint(new Vector3(rect.xMax, rect.yMax, 0f)));
            min = Vector2.Min(a, b);
            max = Vector2.Max(a, b);
        }

        private float GetNormalized(int axis)
        {
            if (m_Content == null || View == null) return 0f;
            ContentInView(out Vector2 min, out Vector2 max);
            Rect view = View.rect;
            float hidden = max[axis] - min[axis] - view.size[axis];
            if (hidden <= 0f) return view.min[axis] > min[axis] ? 1f : 0f;
            return (view.min[axis] - min[axis]) / hidden;
        }

        private void SetNormalized(float value, int axis)
        {
            if (m_Content == null || View == null) return;
            ContentInView(out Vector2 min, out Vector2 max);
            Rect view = View.rect;
            float hidden = max[axis] - min[axis] - view.size[axis];
            Vector3 delta = Vector3.zero;
            delta[axis] = view.min[axis] - value * hidden - min[axis];
            m_Content.position += View.TransformVector(delta);
        }
    }
}
