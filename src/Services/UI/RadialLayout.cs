/*
 * Places a layout group's children on a circle, each at distance from the centre. Child i sits at
 * startAngel + i × spaceAngel degrees, with y negated so angles increase clockwise. Unity's layout
 * pass triggers the placement through the CalculateLayoutInput overrides. OnEnable also runs it
 * directly and centres every child's anchors and pivot. Child alignment shifts the whole ring
 * toward the matching edge or corner of this RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Services.UI
{
    public class RadialLayout : LayoutGroup
    {
        [SerializeField] private float distance;
        [SerializeField, Range(0, 360)] private float spaceAngel = 0;
        [SerializeField, Range(0, 360)] private float startAngel = 0;

        protected override void OnEnable()
        {
            base.OnEnable();
            CalculateRadial();
            MakeAnchorCenter();
        }

        /// <summary>
        /// Left empty because positions are already set during the input-calculation pass.
        /// </summary>
        public override void SetLayoutHorizontal()
        {
        }
        public override void SetLayoutVertical()
        {
        }
        public override void CalculateLayoutInputVertical()
        {
            CalculateRadial();
        }
        public override void CalculateLayoutInputHorizontal()
        {
            CalculateRadial();
        }

        private void CalculateRadial()
        {
            // Clearing first releases properties that were driven in the previous pass, so
            // children that have been removed are no longer locked.
            m_Tracker.Clear();
            if (transform.childCount == 0) 
            { 
                return; 
            }
            float angle = startAngel;
            foreach (RectTransform child in transform)
            {
                if (child == null) continue;
                m_Tracker.Add(this, child,
                    DrivenTransformProperties.Anchors |
                    DrivenTransformProperties.AnchoredPosition |
                    DrivenTransformProperties.Pivot);
                // With distance 100, angle 0 gives (100, 0) and angle 90 gives (0, -100), directly
                // below the centre.
                Vector3 pos = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), -Mathf.Sin(angle * Mathf.Deg2Rad), 0);
                // Anchors and pivot are only marked as driven here; MakeAnchorCenter is what sets
                // them to the centre.
                child.localPosition = CheckAlignment(pos * distance);
                angle += spaceAngel;
            }
        }
        private void MakeAnchorCenter()
        {
            foreach (RectTransform child in transform)
            {
                child.anchorMax = child.anchorMin = child.pivot = new Vector2(0.5f, 0.5f);
            }
        }
        private Vector3 CheckAlignment(Vector3 position)
        {
            // Half the group's sizeDelta. A 200×100 group gives (100, 50), so UpperLeft shifts
            // every child by (-100, +50). MiddleCenter falls through to no shift.
            Vector2 offset = rectTransform.sizeDelta / 2;
            return childAlignment switch
            {
                TextAnchor.UpperLeft => position - new Vector3(offset.x, -offset.y),
                TextAnchor.UpperCenter => position - new Vector3(0, -offset.y),
                TextAnchor.UpperRight => position - new Vector3(-offset.x, -offset.y),
                TextAnchor.MiddleLeft => position - new Vector3(offset.x, 0),
                TextAnchor.MiddleRight => position - new Vector3(-offset.x, 0),
                TextAnchor.LowerLeft => position - new Vector3(offset.x, offset.y),
                TextAnchor.LowerCenter => position - new Vector3(0, offset.y),
                TextAnchor.LowerRight => position - new Vector3(-offset.x, offset.y),
                _ => position
            };
        }
    }
}
