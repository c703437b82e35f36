// Stand-in for UnityEngine.Camera and Ray: a perspective camera looking along its +Z with a vertical field of view over the whole Screen (origin bottom-left); it projects points and rays and draws nothing.
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 originValue;
        private Vector3 directionValue;

        public Ray(Vector3 origin, Vector3 direction)
        {
            originValue = origin;
            directionValue = direction.normalized;
        }

        public Vector3 origin
        {
            get => originValue;
            set => originValue = value;
        }

        public Vector3 direction
        {
            get => directionValue;
            set => directionValue = value.normalized;
        }

        public Vector3 GetPoint(float distance) => originValue + directionValue * distance;

        public override string ToString() => "Origin: " + originValue + ", Dir: " + directionValue;
    }

    public class Camera : Behaviour
    {
        [SerializeField] private float fov = 60f;
        [SerializeField] private float near = 0.3f;

        /// <summary>The first enabled camera in an active object tagged MainCamera, or null.</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        /// <summary>The vertical field of view in degrees.</summary>
        public float fieldOfView
        {
            get => fov;
            set => fov = value;
        }

        public float nearClipPlane
        {
            get => near;
            set => near = value;
        }

        private float HalfHeight => Mathf.Tan(fov * 0.5f * Mathf.Deg2Rad);

        private float Aspect => (float)Screen.width / Screen.height;

        /// <summary>Screen pixels (x, y) and the depth along the camera's forward (z).</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float x = local.x / (local.z * HalfHeight * Aspect);
            float y = local.y / (local.z * HalfHeight);
            return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, local.z);
        }

        /// <summary>The world point under screen pixels (x, y) at depth z along the camera's forward.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float x = (position.x / Screen.width * 2f - 1f) * position.z * HalfHeight * Aspect;
            float y = (position.y / Screen.height * 2f - 1f) * position.z * HalfHeight;
            return transform.position + transform.rotation * new Vector3(x, y, position.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position) => ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));

        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);

        /// <summary>A ray from the near plane point under the pixel, away from the camera.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 start = ScreenToWorldPoint(new Vector3(position.x, position.y, near));
            return new Ray(start, start - transform.position);
        }
    }
}
