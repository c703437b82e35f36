// Stand-in for UnityEngine.UI.LayoutGroup: an enabled layout group lays out its children once a frame,
// after LateUpdate (as the canvas update does before drawing): input sizes, then positions,
// horizontal then vertical.
using System.Collections.Generic;
using StandIn;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        private static readonly List<LayoutGroup> enabledGroups = new List<LayoutGroup>();

        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        protected DrivenRectTransformTracker m_Tracker;

        static LayoutGroup()
        {
            // Every active, enabled group is laid out every frame in this stub; Unity rebuilds
            // only groups marked for rebuild, just before the canvas renders.
            Loop.LateUpdate += () =>
            {
                foreach (LayoutGroup group in enabledGroups.ToArray())
                {
                    if (group == null || !group.isActiveAndEnabled) continue;
                    group.CalculateLayoutInputHorizontal();
                    group.SetLayoutHorizontal();
                    group.CalculateLayoutInputVertical();
                    group.SetLayoutVertical();
                }
            };
            Loop.Reset += enabledGroups.Clear;
        }

        public TextAnchor childAlignment
        {
            get => m_ChildAlignment;
            set => m_ChildAlignment = value;
        }

        protected RectTransform rectTransform => transform as RectTransform;

        public abstract void CalculateLayoutInputHorizontal();

        public abstract void CalculateLayoutInputVertical();

        public abstract void SetLayoutHorizontal();

        public abstract void SetLayoutVertical();

        internal override void OnStandInEnable()
        {
            if (!enabledGroups.Contains(this)) enabledGroups.Add(this);
        }

        internal override void OnStandInDisable() => enabledGroups.Remove(this);

        internal override void OnStandInDestroy() => enabledGroups.Remove(this);
    }
}
