// Stand-in for UnityEngine.RectTransform: a Transform with anchors, pivot and size inside its parent's
// rect; anchoredPosition is the pivot's offset from the anchors' reference point (kept in localPosition).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin
        {
            get => m_AnchorMin;
            set => KeepAnchoredPosition(() => m_AnchorMin = value);
        }

        public Vector2 anchorMax
        {
            get => m_AnchorMax;
            set => KeepAnchoredPosition(() => m_AnchorMax = value);
        }

        public Vector2 pivot
        {
            get => m_Pivot;
            set => KeepAnchoredPosition(() => m_Pivot = value);
        }

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set => m_SizeDelta = value;
        }

        public Vector2 anchoredPosition
        {
            get => (Vector2)localPosition - AnchorReference();
            set
            {
                Vector2 reference = AnchorReference();
                localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
            }
        }

        /// <summary>The rectangle in local space: its size is sizeDelta plus the anchors' share of the parent's size, placed around the pivot.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = m_SizeDelta + Vector2.Scale(m_AnchorMax - m_AnchorMin, ParentRect().size);
                return new Rect(-Vector2.Scale(m_Pivot, size), size);
            }
        }

        private Rect ParentRect() => parent is RectTransform rectParent ? rectParent.rect : new Rect(0f, 0f, 0f, 0f);

        /// <summary>The point in the parent's space that anchoredPosition is measured from.</summary>
        private Vector2 AnchorReference()
        {
            Rect parentRect = ParentRect();
            return parentRect.position + Vector2.Scale(parentRect.size, m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot));
        }

        private void KeepAnchoredPosition(System.Action change)
        {
            Vector2 kept = anchoredPosition;
            change();
            anchoredPosition = kept;
        }

        internal override void CopyStandInState(Component copy, IDictionary<Object, Object> map)
        {
            var target = (RectTransform)copy;
            target.m_AnchorMin = m_AnchorMin;
            target.m_AnchorMax = m_AnchorMax;
            target.m_SizeDelta = m_SizeDelta;
            target.m_Pivot = m_Pivot;
        }
    }

    /// <summary>Which properties of a RectTransform a layout drives.</summary>
    [System.Flags]
    public enum DrivenTransformProperties
    {
        None = 0,
        AnchoredPosition = 1,
        Anchors = 2,
        Pivot = 4
    }

    /// <summary>Records the properties a layout drives. Driving only locks fields in the editor's inspector,
    /// so in a player, as here, it changes nothing.</summary>
    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties)
        {
        }

        public void Clear()
        {
        }
    }
}
