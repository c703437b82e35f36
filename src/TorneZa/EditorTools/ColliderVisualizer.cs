/*
 * Draws filled gizmos for this object's box and sphere colliders while it is selected in the Scene
 * view, and logs a warning for every other collider type. The gizmo matrix carries position and
 * rotation at unit scale, so the helpers apply lossyScale to sizes and centers by hand. The
 * capsule helpers draw through PrimitiveHelper, which caches Unity's built-in primitive meshes per
 * type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorneZa.EditorTools
{
    [ExecuteInEditMode]
    public class ColliderVisualizer : MonoBehaviour
    {
        [SerializeField] private bool drawGizmo = true;
        [SerializeField] private Color gizmoColor = Color.yellow;

        private void OnDrawGizmosSelected()
        {
            if (!drawGizmo)
            {
                return;
            }

            // GetComponents reads only this GameObject, so colliders on children are not drawn.
            Collider[] colliders = GetComponents<Collider>();

            if (colliders == null || colliders.Length == 0)
            {
                return;
            }

            // Color is saved here and the matrix reset after the loop so that gizmos drawn later
            // by other components are not tinted or transformed.
            Color originalColor = Gizmos.color;
            Gizmos.color = gizmoColor;

            foreach (Collider collider in colliders)
            {
                // Scale stays at one because the helpers already multiply by lossyScale; putting
                // it in the matrix as well would apply it twice.
                Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);

                switch (collider)
                {
                    case BoxCollider boxCollider:
                    {
                        Vector3 scaledSize = GetScaledBoxSize(boxCollider, out Vector3 scaledCenter);
                        Gizmos.DrawCube(scaledCenter, scaledSize);
                        break;
                    }
                    case SphereCollider sphereCollider:
                    {
                        float scaledRadius = GetScaledSphereRadius(sphereCollider, out Vector3 scaledCenter);
                        Gizmos.DrawSphere(scaledCenter, scaledRadius);
                        break;
                    }
                    case CapsuleCollider _:
                        // Gizmos do not work with capsule collider's gizmos, but spheres and boxes do.
                        Debug.LogWarning("CapsuleCollider is not supported.");
                        break;
                    // The when clause sends a MeshCollider without a sharedMesh to the default
                    // case, which logs the type name instead.
                    case MeshCollider meshCollider when meshCollider.sharedMesh != null:
                        // Must be in read/write mode which is usually not possible
                        Debug.LogWarning("MeshCollider is not supported.");
                        break;
                    default:
                        Debug.LogWarning($"ColliderVisualizer does not support {collider.GetType().Name}.");
                        break;
                }
            }

            Gizmos.matrix = Matrix4x4.identity;
            Gizmos.color = originalColor;
        }

        /// <summary>
        /// Size uses absolute scale so a mirrored axis cannot give a negative size, while the
        /// center keeps the sign and flips with the mirror. Example: size (1,1,1), center
        /// (0,0.5,0), lossyScale (2,-1,1) gives size (2,1,1) and center (0,-0.5,0).
        /// </summary>
        private Vector3 GetScaledBoxSize(BoxCollider boxCollider, out Vector3 scaledCenter)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 size = boxCollider.size;
            Vector3 center = boxCollider.center;

            Vector3 scaledSize = new Vector3(size.x * Mathf.Abs(scale.x), size.y * Mathf.Abs(scale.y), size.z * Mathf.Abs(scale.z));
            scaledCenter = new Vector3(center.x * scale.x, center.y * scale.y, center.z * scale.z);

            return scaledSize;
        }

        /// <summary>
        /// A sphere collider stays round, so its radius grows with the largest absolute axis scale.
        /// Example: radius 0.5 with lossyScale (2,1,3) draws radius 1.5.
        /// </summary>
        private float GetScaledSphereRadius(SphereCollider sphereCollider, out Vector3 scaledCenter)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 center = sphereCollider.center;
            scaledCenter = new Vector3(center.x * scale.x, center.y * scale.y, center.z * scale.z);

            float maxScale = Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z));
            return sphereCollider.radius * maxScale;
        }

        /// <summary>
        /// Radius follows the larger of the absolute X and Z scales and height follows the absolute
        /// Y scale. The center offset is multiplied onto the current gizmo matrix, and the previous
        /// matrix is put back afterwards.
        /// </summary>
        private void DrawScaledCapsule(CapsuleCollider capsuleCollider)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 center = capsuleCollider.center;
            Vector3 scaledCenter = new Vector3(center.x * scale.x, center.y * scale.y, center.z * scale.z);

            float radius = capsuleCollider.radius;
            float height = capsuleCollider.height;
            
            float scaledRadius = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.z));
            float scaledHeight = height * Mathf.Abs(scale.y);
            
            int direction = capsuleCollider.direction;

            Matrix4x4 prevMatrix = Gizmos.matrix;
            Gizmos.matrix *= Matrix4x4.Translate(scaledCenter);

            DrawCapsuleGizmo(Vector3.zero, scaledRadius, scaledHeight, direction);

            Gizmos.matrix = prevMatrix;
        }

        /// <summary>
        /// halfHeight is the distance from the middle to each cap center: height minus both caps,
        /// halved, and clamped at zero when the capsule is shorter than its diameter. Example:
        /// height 2 and radius 0.5 give 0.5, placing the cap centers at plus and minus 0.5 along
        /// the axis.
        /// </summary>
        private void DrawCapsuleGizmo(Vector3 position, float radius, float height, int direction)
        {
            int segments = 16;
            float halfHeight = (height / 2) - radius;

            if (halfHeight < 0f)
            {
                halfHeight = 0f;
            }

            Vector3 directionVector = Vector3.up;
            Vector3 perpendicular1 = Vector3.forward;
            Vector3 perpendicular2 = Vector3.right;

            // direction follows CapsuleCollider's convention of 0 for X, 1 for Y and 2 for Z; any
            // other value keeps the Y defaults set above.
            switch (direction)
            {
                case 0: // X
                    directionVector = Vector3.right;
                    perpendicular1 = Vector3.up;
                    perpendicular2 = Vector3.forward;
                    break;
                case 1: // Y
                    directionVector = Vector3.up;
                    perpendicular1 = Vector3.forward;
                    perpendicular2 = Vector3.right;
                    break;
                case 2: // Z
                    directionVector = Vector3.forward;
                    perpendicular1 = Vector3.up;
                    perpendicular2 = Vector3.right;
                    break;
            }

            Vector3 topCenter = position + directionVector * halfHeight;
            Vector3 bottomCenter = position - directionVector * halfHeight;

            Gizmos.DrawMesh(CreateCylinderMesh(radius, halfHeight * 2, segments), position, Quaternion.identity);
            Gizmos.DrawMesh(CreateHemisphereMesh(radius, segments), topCenter, Quaternion.identity);
            // The lower cap is turned 180 degrees about X so that it faces away from the upper
            // one.
            Gizmos.DrawMesh(CreateHemisphereMesh(radius, segments), bottomCenter, Quaternion.Euler(180f, 0f, 0f));
        }

        /// <summary>
        /// Returns the shared built-in cylinder mesh from PrimitiveHelper.
        /// </summary>
        private Mesh CreateCylinderMesh(float radius, float height, int segments)
        {
            return PrimitiveHelper.GetPrimitiveMesh(PrimitiveType.Cylinder);
        }

        private Mesh CreateHemisphereMesh(float radius, int segments)
        {
            return PrimitiveHelper.GetPrimitiveMesh(PrimitiveType.Sphere);
        }
    }

    public static class PrimitiveHelper
    {
        /// <summary>
        /// Static, so the cached meshes are shared by all callers for the lifetime of the loaded
        /// domain.
        /// </summary>
        private static readonly Dictionary<PrimitiveType, Mesh> primitiveMeshes = new();

        /// <summary>
        /// On the first request for a type, creates a temporary primitive GameObject, keeps its
        /// sharedMesh and destroys the object immediately; DestroyImmediate is used because Destroy
        /// cannot run in edit mode. Later calls return the cached mesh.
        /// </summary>
        public static Mesh GetPrimitiveMesh(PrimitiveType type)
        {
            if (!primitiveMeshes.ContainsKey(type))
            {
                GameObject primitiveObject = GameObject.CreatePrimitive(type);
                Mesh mesh = primitiveObject.GetComponent<MeshFilter>().sharedMesh;
                Object.DestroyImmediate(primitiveObject);
                primitiveMeshes[type] = mesh;
            }

            return primitiveMeshes[type];
        }
    }
}
