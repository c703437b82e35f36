// Stand-in for UnityEngine.Physics and RaycastHit: raycasts against the live colliders by layer mask (oriented boxes, spheres, the world bounds of the others), CheckBox and OverlapCapsule by bounds, and the physics step that sends OnTriggerEnter/OnTriggerExit by overlap of bounds.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public struct RaycastHit
    {
        internal Collider hitCollider;

        public Vector3 point { get; internal set; }

        public Vector3 normal { get; internal set; }

        public float distance { get; internal set; }

        public Collider collider => hitCollider;

        public Transform transform => hitCollider != null ? hitCollider.transform : null;
    }

    public static class Physics
    {
        private static readonly List<Collider> colliders = new List<Collider>();
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static Physics()
        {
            Loop.FixedUpdate += Step;
            Loop.Reset += () =>
            {
                colliders.Clear();
                touching.Clear();
            };
        }

        internal static void Register(Collider collider)
        {
            if (!colliders.Contains(collider)) colliders.Add(collider);
        }

        internal static void Unregister(Collider collider) => colliders.Remove(collider);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool found = false;
            foreach (RaycastHit hit in Hits(ray, maxDistance, layerMask))
            {
                if (found && hit.distance >= hitInfo.distance) continue;
                hitInfo = hit;
                found = true;
            }
            return found;
        }

        /// <summary>Fills results with up to its length of hits, in no set order, and returns how many.</summary>
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask)
        {
            int count = 0;
            foreach (RaycastHit hit in Hits(ray, maxDistance, layerMask))
            {
                if (count == results.Length) break;
                results[count++] = hit;
            }
            return count;
        }

        /// <summary>Whether any collider's bounds touch the world box around the oriented box.</summary>
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layermask)
        {
            var box = new Bounds(center, Vector3.zero);
            for (int corner = 0; corner < 8; corner++)
            {
                box.Encapsulate(center + orientation * new Vector3((corner & 1) == 0 ? -halfExtents.x : halfExtents.x, (corner & 2) == 0 ? -halfExtents.y : halfExtents.y, (corner & 4) == 0 ? -halfExtents.z : halfExtents.z));
            }
            return Overlapping(box, layermask, QueryTriggerInteraction.UseGlobal).Any();
        }

        /// <summary>The colliders whose bounds touch the world box around the capsule.</summary>
        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var box = new Bounds(point0, Vector3.zero);
            box.Encapsulate(point1);
            box.Expand(2f * radius);
            return Overlapping(box, layerMask, queryTriggerInteraction).ToArray();
        }

        /// <summary>Colliders are read from their transforms at each query, so there is nothing to push.</summary>
        public static void SyncTransforms()
        {
        }

        private static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction queryTriggerInteraction) => colliders
            .Where(c => c.live && (layerMask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore))
            .ToArray();

        private static IEnumerable<Collider> Overlapping(Bounds box, int layerMask, QueryTriggerInteraction queryTriggerInteraction) => Candidates(layerMask, queryTriggerInteraction).Where(c => c.bounds.Intersects(box));

        private static List<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            Vector3 direction = ray.direction.normalized;
            if (direction == Vector3.zero) return hits;
            foreach (Collider collider in Candidates(layerMask, QueryTriggerInteraction.UseGlobal))
            {
                if (!collider.Intersect(ray.origin, direction, out float distance, out Vector3 normal) || distance > maxDistance) continue;
                hits.Add(new RaycastHit { hitCollider = collider, point = ray.origin + direction * distance, normal = normal, distance = distance });
            }
            return hits;
        }

        /// <summary>Slab test of a ray against an axis-aligned box: the distance where it enters and
        /// the normal of the face it enters by. A ray starting inside does not hit.</summary>
        internal static bool RayBox(Vector3 origin, Vector3 direction, Bounds box, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            Vector3 min = box.min, max = box.max;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(direction[axis]) < 1e-12f)
                {
                    if (origin[axis] < min[axis] || origin[axis] > max[axis]) return false;
                    continue;
                }
                float enter = (min[axis] - origin[axis]) / direction[axis];
                float exit = (max[axis] - origin[axis]) / direction[axis];
                if (enter > exit) (enter, exit) = (exit, enter);
                if (enter > near)
                {
                    near = enter;
                    normal = Vector3.zero;
                    normal[axis] = -Math.Sign(direction[axis]);
                }
                far = Math.Min(far, exit);
                if (near > far) return false;
            }
            if (near < 0f) return false;
            distance = near;
            return true;
        }

        /// <summary>The highest top, not above maxTop, of the live non-trigger colliders outside the
        /// controller's own hierarchy whose bounds lie under the controller's footprint.</summary>
        internal static float? SupportTop(CharacterController controller, Bounds footprint, float maxTop)
        {
            float? best = null;
            foreach (Collider collider in colliders)
            {
                if (!collider.live || collider.isTrigger || collider.transform.IsChildOf(controller.transform)) continue;
                Bounds b = collider.bounds;
                if (b.max.y > maxTop || b.min.x >= footprint.max.x || b.max.x <= footprint.min.x || b.min.z >= footprint.max.z || b.max.z <= footprint.min.z) continue;
                if (best == null || b.max.y > best.Value) best = b.max.y;
            }
            return best;
        }

        /// <summary>The physics step: pairs of live colliders on different objects, at least one a
        /// trigger and one a CharacterController or under a Rigidbody (static triggers touching static
        /// colliders stay quiet, as in the engine), whose bounds overlap. A new pair gets OnTriggerEnter on both objects, a pair gone
        /// (apart, disabled, inactive or destroyed) OnTriggerExit on those still active.</summary>
        private static void Step()
        {
            Collider[] live = colliders.Where(c => c.live).ToArray();
            Bounds[] bounds = live.Select(c => c.bounds).ToArray();
            bool[] moving = live.Select(c => c is CharacterController || c.GetComponentInParent<Rigidbody>() != null).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Length; i++)
            {
                for (int j = i + 1; j < live.Length; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (!a.isTrigger && !b.isTrigger || a.gameObject == b.gameObject || !moving[i] && !moving[j] || !bounds[i].Intersects(bounds[j])) continue;
                    now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            }
            HashSet<(Collider, Collider)> before = touching;
            touching = now;
            foreach ((Collider a, Collider b) in before.Where(p => !now.Contains(p)).ToArray())
            {
                Send(a, "OnTriggerExit", b);
                Send(b, "OnTriggerExit", a);
            }
            foreach ((Collider a, Collider b) in now.Where(p => !before.Contains(p)).ToArray())
            {
                Send(a, "OnTriggerEnter", b);
                Send(b, "OnTriggerEnter", a);
            }
        }

        private static void Send(Collider receiver, string message, Collider other)
        {
            GameObject target = receiver.gameObject;
            if (target != null && target.activeInHierarchy) target.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }
    }
}
