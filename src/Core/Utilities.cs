/*
 * Shared helpers: conversions between DTO and Unity vectors, a group-to-zone mapping, geometry
 * checks built on box colliders and renderer bounds, input and layer helpers, and an async glTF
 * model loader. IsInBounds combines AddAndFitBoxCollider, GetBoxColliderCorners and PointInOABB to
 * test whether one object lies fully inside another's box.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.InputSystem;
using City.Construction;

namespace Core
{
    public static class Utilities
    {
        public static UnityEngine.Vector3 ToUnityVector3(this Belvevik.DTO.Vector3 vector3) => new UnityEngine.Vector3(vector3.X, vector3.Y, vector3.Z);
        public static Belvevik.DTO.Vector3 ToDTOVector3(this UnityEngine.Vector3 vector3) => new Belvevik.DTO.Vector3(vector3.x, vector3.y, vector3.z);
        /// <summary>
        /// Groups up to 5 share zone 1; above that the zone is the group minus 4, so group 6 gives
        /// zone 2 and group 9 gives zone 5.
        /// </summary>
        public static int GroupIdToZoneId(this int groupId) => groupId <= 5 ? 1 : groupId - 4;
        /// <summary>
        /// Computes renderer bounds around the object as if it were unrotated; the returned center
        /// is an offset from the pivot in world units, not divided by scale.
        /// </summary>
        public static Bounds CalculateLocalBounds(this Transform transform)
        {
            Quaternion originalRotation = transform.rotation;
            // Renderer bounds are world-axis boxes, so zeroing the rotation first makes them
            // follow the object's own axes; the rotation is restored before returning.
            transform.rotation = Quaternion.Euler(0f, 0f, 0f);

            // Starting with a zero-size box at the pivot means the pivot is always included; with
            // no renderers the result is a zero-size box whose center becomes zero.
            var bounds = new Bounds(transform.position, Vector3.zero);
            foreach (Renderer renderer in transform.GetComponentsInChildren<MeshRenderer>())
            {
                bounds.Encapsulate(renderer.bounds);
            }
            foreach (Renderer renderer in transform.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                bounds.Encapsulate(renderer.bounds);
            }
            Vector3 localCenter = bounds.center - transform.position;
            bounds.center = localCenter;
            transform.rotation = originalRotation;
            return bounds;
        }

        public static float ClampAngle(float lfAngle, float lfMin, float lfMax)
        {
            // Only one shift of 360 is applied before clamping: -370 becomes -10, 400 becomes 40,
            // and ClampAngle(400, -30, 30) returns 30.
            if (lfAngle < -360) lfAngle += 360;
            if (lfAngle > 360) lfAngle -= 360;
            return Mathf.Clamp(lfAngle, lfMin, lfMax);
        }

        /// <summary>
        /// Runs the action on each item in enumeration order; an exception from the action stops
        /// the loop.
        /// </summary>
        public static void Foreach<T>(this System.Collections.Generic.IEnumerable<T> array, System.Action<T> action)
        {
            foreach (var item in array)
            {
                action(item);
            }
        }

        /// <summary>
        /// Negating the Y angle flips the yaw direction between handedness conventions; the
        /// rightmost factor acts first, so X is applied, then Y, then Z, and (0, 90, 0) yields -90
        /// degrees around up.
        /// </summary>
        public static Quaternion RightHandToLeftHand(this Vector3 euler)
        {
            var rotX = Quaternion.AngleAxis(euler.x, Vector3.right);
            var rotY = Quaternion.AngleAxis(-euler.y, Vector3.up);
            var rotZ = Quaternion.AngleAxis(euler.z, Vector3.forward);
            return rotZ * rotY * rotX;
        }

        public static bool IsMouseInsideScreen()
        {
            Vector2 mousePosition = Mouse.current.position.ReadValue();
            // A one-pixel band at each edge counts as outside: x equal to 0 or to Screen.width - 1
            // returns false.
            if (mousePosition.x <= 0 || mousePosition.y <= 0 || mousePosition.x >= UnityEngine.Screen.width - 1 || mousePosition.y >= UnityEngine.Screen.height - 1)
            {
                return false;
            }
            return true;
        }    

        /// <summary>
        /// True only when all eight corners of the target's box lie inside this box; a target
        /// without a BoxCollider gets one added and keeps it, and one without renderers is tested
        /// by its position.
        /// </summary>
        public static bool IsInBounds(this BoxCollider box, GameObject target)
        {
            // Starts true, and each corner is ANDed in, so a single corner outside makes the
            // result false.
            bool isInBounds = true;
            if (!target.TryGetComponent<BoxCollider>(out var otherHitbox))
            {
                // This returns null when the target has no renderers, which leaves only its pivot.
                otherHitbox = target.AddAndFitBoxCollider();
                if (otherHitbox == null) return PointInOABB(target.transform.position, box);
            }

            // The corners are in world space and include the target's rotation and scale.
            Vector3[] corners = GetBoxColliderCorners(otherHitbox);
            foreach (var point in corners)
            {
                isInBounds &= PointInOABB(point, box);
            }
            return isInBounds;
        }

        /// <summary>
        /// Adds plus or minus half the size to the local center, then TransformPoint applies
        /// position, rotation and scale; center zero with size (2,2,2) gives local corners at plus
        /// or minus 1 on each axis.
        /// </summary>
        public static Vector3[] GetBoxColliderCorners(BoxCollider box)
        {
            Vector3 center = box.center;
            Vector3 size = box.size * 0.5f;

            // Get the 8 corners in world space
            Vector3 corner1 = box.transform.TransformPoint(center + new Vector3(size.x, size.y, size.z));
            Vector3 corner2 = box.transform.TransformPoint(center + new Vector3(size.x, size.y, -size.z));
            Vector3 corner3 = box.transform.TransformPoint(center + new Vector3(size.x, -size.y, size.z));
            Vector3 corner4 = box.transform.TransformPoint(center + new Vector3(size.x, -size.y, -size.z));
            Vector3 corner5 = box.transform.TransformPoint(center + new Vector3(-size.x, size.y, size.z));
            Vector3 corner6 = box.transform.TransformPoint(center + new Vector3(-size.x, size.y, -size.z));
            Vector3 corner7 = box.transform.TransformPoint(center + new Vector3(-size.x, -size.y, size.z));
            Vector3 corner8 = box.transform.TransformPoint(center + new Vector3(-size.x, -size.y, -size.z));
            return new Vector3[]
            {
                corner1, corner2, corner3, corner4, corner5, corner6, corner7, corner8,
            };
        }

        private static bool PointInOABB(Vector3 point, BoxCollider box)
        {
            // InverseTransformPoint removes the box's position, rotation and scale, so the point
            // can be compared with half the local size; the bounds are inclusive, so a point on a
            // face counts as inside.
            point = box.transform.InverseTransformPoint(point) - box.center;

            float halfX = box.size.x * 0.5f;
            float halfY = box.size.y * 0.5f;
            float halfZ = box.size.z * 0.5f;
            if (point.x <= halfX && point.x >= -halfX &&
               point.y <= halfY && point.y >= -halfY &&
               point.z <= halfZ && point.z >= -halfZ)
                return true;
            else
                return false;

        }

        /// <summary>
        /// Returns the loaded model under parent, or null when the HEAD check fails, the parent is
        /// gone, or the glTF load fails or throws; in those cases no model object is left behind.
        /// </summary>
        public async static UniTask<GameObject> LoadModelFromUrlGLTFast(Transform parent, Belvevik.DTO.BuildingDto building, GLTFastDeferAgent gLTFastDeferAgent)
        {
            using var modelHead = UnityEngine.Networking.UnityWebRequest.Head(building.ModelUrl);
            try
            {
                await modelHead.SendWebRequest();
            }
            catch (System.Exception)
            {
                // Awaiting a failed request throws; its result is checked just below.
            }
            if (modelHead.result != UnityEngine.Networking.UnityWebRequest.Result.Success)
            {
                Debug.LogWarning($"model url not found {building.ModelUrl}");
                return null;
            }

            // Unity's null check also reports a parent destroyed during the await as null.
            if (parent == null) return null;

            var model = new GameObject("UserModel");

            try
            {
                model.transform.parent = parent;
                // The local reset is overridden by the world position from the DTO; scale is
                // local, so it multiplies with the parent's scale.
                model.transform.localPosition = Vector3.zero;
                model.transform.position = building.Position.ToUnityVector3();
                model.transform.localScale = building.Scale.ToUnityVector3();
                model.transform.rotation = Quaternion.Euler(building.Rotation.ToUnityVector3());
                // The defer agent lets glTFast spread loading work over frames.
                var loadSucceeded = await model.AddComponent<GLTFast.GltfAsset>().Load(building.ModelUrl, deferAgent: gLTFastDeferAgent.DeferAgent);
                if (!loadSucceeded)
                {
                    // The model may have been destroyed during the await, which Unity's null check
                    // detects.
                    if (model != null)
                    {
                        GameObject.Destroy(model);
                    }
                    return null;
                }
            }
            catch (System.Exception e)
            {
                // Destroy all the unnecessary models
                if (model != null)
                {
                    GameObject.Destroy(model);
                }
                Debug.LogException(e);
                return null;
            }

            return model;
        }

        public static void ChangeLayer(this GameObject target, int layer)
        {
            // Recurses depth-first, so the object and every descendant end on the layer.
            target.layer = layer;
            foreach (Transform transform in target.transform)
            {
                ChangeLayer(transform.gameObject, layer);
            }
        }

        /// <summary>
        /// Every mesh filter and skinned renderer gets a new MeshCollider with its shared mesh, so
        /// each call adds another set; a skinned mesh collider uses the unanimated mesh.
        /// </summary>
        public static void AddMeshColliders(this GameObject target)
        {
            foreach (var item in target.GetComponentsInChildren<MeshFilter>())
            {
                var collider = item.gameObject.AddComponent<MeshCollider>();
                collider.sharedMesh = item.sharedMesh;
            }

            foreach (var item in target.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                var collider = item.gameObject.AddComponent<MeshCollider>();
                collider.sharedMesh = item.sharedMesh;
            }
        }

        public static BoxCollider AddAndFitBoxCollider(this GameObject target)
        {
            // Store the original rotation
            Quaternion originalRotation = target.transform.rotation;

            // Set the rotation to Identity
            target.transform.rotation = Quaternion.identity;

            // Get the bounds of the mesh
            Bounds combinedBounds = new Bounds();
            // The first renderer's bounds seed the box; a default Bounds would wrongly include the
            // world origin.
            bool boundsInitialized = false;

            MeshRenderer[] meshRenderers = target.GetComponentsInChildren<MeshRenderer>();
            SkinnedMeshRenderer[] skinnedMeshRenderers = target.GetComponentsInChildren<SkinnedMeshRenderer>();

            foreach (MeshRenderer renderer in meshRenderers)
            {
                if (!boundsInitialized)
                {
                    combinedBounds = renderer.bounds;
                    boundsInitialized = true;
                }
                else
                {
                    combinedBounds.Encapsulate(renderer.bounds);
                }
            }

            foreach (SkinnedMeshRenderer renderer in skinnedMeshRenderers)
            {
                if (!boundsInitialized)
                {
                    combinedBounds = renderer.bounds;
                    boundsInitialized = true;
                }
                else
                {
                    combinedBounds.Encapsulate(renderer.bounds);
                }
            }

            // With no renderers, no collider is added and null is returned; IsInBounds then falls
            // back to testing the pivot.
            if (!boundsInitialized)
            {
                target.transform.rotation = originalRotation;
                Debug.LogWarning("No MeshRenderer or SkinnedMeshRenderer found on target or its children.");
                return null;
            }

            // Add a BoxCollider to the target object
            BoxCollider boxCollider = target.AddComponent<BoxCollider>();

            // Set the BoxCollider's center and size based on the combined bounds
            boxCollider.center = target.transform.InverseTransformPoint(combinedBounds.center);
            // The bounds were measured with identity rotation, so converting them into local space
            // only divides by scale: a world size of (4,2,4) at scale 2 gives a collider size of
            // (2,1,2).
            boxCollider.size = target.transform.InverseTransformVector(combinedBounds.size);

            // Restore the original rotation
            target.transform.rotation = originalRotation;

            return boxCollider;
        }
    }
}
