/*
 * Keeps its object inside a box around a start point. Init fixes the box, and LateUpdate clamps
 * the position each frame after other movement has run. Before Init, no clamping happens.
 */
using UnityEngine;

namespace TorneZa.CameraSystem
{
    public class CameraBoundaries : MonoBehaviour 
    {
        [SerializeField] private Vector3 minBounds;
        [SerializeField] private Vector3 maxBounds;

        private const float EXTRA_BOUNDARY = 1.3f;

        private bool isInited;

        public void Init(Vector3 startPos, BoxCollider boxCollider)
        {
            transform.position = startPos;
            Vector3 size = boxCollider.size;
            // Collider size is scaled by the parent's local scale, then widened by 1.3. For
            // example, size 10 with parent scale 2 gives 26, so a start x of 100 allows x from 74
            // to 126.
            Vector3 scale = boxCollider.transform.parent.localScale;
            Vector3 boundaries = Vector3.zero;
            boundaries.x = size.x * scale.x;
            boundaries.y = size.y * scale.y;
            boundaries.z = size.z * scale.z;
            
            boundaries *= EXTRA_BOUNDARY;
            
            minBounds = startPos - boundaries;
            // The lower height limit is fixed at 1 instead of depending on the start point.
            minBounds.y = 1f;
            maxBounds = startPos + boundaries;

            isInited = true;
        }

        void LateUpdate()
        {
            if (!isInited) return;
            Vector3 pos = transform.position;
            pos.x = Mathf.Clamp(pos.x, minBounds.x, maxBounds.x);
            pos.y = Mathf.Clamp(pos.y, minBounds.y, maxBounds.y);
            pos.z = Mathf.Clamp(pos.z, minBounds.z, maxBounds.z);
            transform.position = pos;
        }
    }
}
