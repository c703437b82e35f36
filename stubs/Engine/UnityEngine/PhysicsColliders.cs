// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider, CharacterController and Rigidbody: world bounds from the shape and the transform, ClosestPoint, ray tests, and CharacterController.Move that stops on the top of the non-trigger colliders below it.
using System;

namespace UnityEngine
{
    public enum CollisionFlags
    {
        None = 0,
        Below = 4
    }

    public class Collider : Component
    {
        [SerializeField] private bool isEnabled = true;
        [SerializeField] private bool trigger;

        public bool enabled
        {
            get => isEnabled;
            set => isEnabled = value;
        }

        public bool isTrigger
        {
            get => trigger;
            set => trigger = value;
        }

        /// <summary>The world axis-aligned box around the collider.</summary>
        public Bounds bounds => WorldBounds();

        /// <summary>The point of the collider nearest to position; a point inside is its own answer.</summary>
        public Vector3 ClosestPoint(Vector3 position) => Closest(position);

        internal virtual bool hasShape => true;

        internal bool live => !destroyed && isEnabled && hasShape && gameObject.activeInHierarchy;

        /// <summary>The shape's box in the collider's own space.</summary>
        internal virtual Bounds LocalBounds() => new Bounds(Vector3.zero, Vector3.zero);

        internal virtual Bounds WorldBounds()
        {
            Bounds local = LocalBounds();
            Vector3 min = local.min, max = local.max;
            var world = new Bounds(transform.TransformPoint(min), Vector3.zero);
            for (int corner = 1; corner < 8; corner++)
            {
                world.Encapsulate(transform.TransformPoint(new Vector3((corner & 1) == 0 ? min.x : max.x, (corner & 2) == 0 ? min.y : max.y, (corner & 4) == 0 ? min.z : max.z)));
            }
            return world;
        }

        internal virtual Vector3 Closest(Vector3 position) => bounds.ClosestPoint(position);

        /// <summary>Where a ray (unit direction) first enters the collider; a ray starting inside does not hit it.</summary>
        internal virtual bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal) => Physics.RayBox(origin, direction, bounds, out distance, out normal);

        internal override void OnStandInAwake() => Physics.Register(this);

        internal override void OnStandInDestroy() => Physics.Unregister(this);

        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 centerValue = Vector3.zero;
        [SerializeField] private Vector3 sizeValue = Vector3.one;

        public Vector3 center
        {
            get => centerValue;
            set => centerValue = value;
        }

        public Vector3 size
        {
            get => sizeValue;
            set => sizeValue = value;
        }

        internal override Bounds LocalBounds() => new Bounds(centerValue, Abs(sizeValue));

        internal override Vector3 Closest(Vector3 position) => transform.TransformPoint(LocalBounds().ClosestPoint(transform.InverseTransformPoint(position)));

        /// <summary>Tests the oriented box in its own space; the local distance along the mapped direction is the world distance.</summary>
        internal override bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            Matrix4x4 toLocal = transform.worldToLocalMatrix;
            if (!Physics.RayBox(toLocal.MultiplyPoint3x4(origin), toLocal.MultiplyVector(direction), LocalBounds(), out distance, out Vector3 localNormal))
            {
                normal = Vector3.zero;
                return false;
            }
            normal = new Vector3(
                toLocal.m00 * localNormal.x + toLocal.m10 * localNormal.y + toLocal.m20 * localNormal.z,
                toLocal.m01 * localNormal.x + toLocal.m11 * localNormal.y + toLocal.m21 * localNormal.z,
                toLocal.m02 * localNormal.x + toLocal.m12 * localNormal.y + toLocal.m22 * localNormal.z).normalized;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] private Vector3 centerValue = Vector3.zero;
        [SerializeField] private float radiusValue = 0.5f;

        public Vector3 center
        {
            get => centerValue;
            set => centerValue = value;
        }

        public float radius
        {
            get => radiusValue;
            set => radiusValue = value;
        }

        private Vector3 worldCenter => transform.TransformPoint(centerValue);

        /// <summary>The radius grows with the largest axis of the scale.</summary>
        private float worldRadius
        {
            get
            {
                Vector3 scale = Abs(transform.lossyScale);
                return Math.Abs(radiusValue) * Mathf.Max(scale.x, scale.y, scale.z);
            }
        }

        internal override Bounds WorldBounds() => new Bounds(worldCenter, Vector3.one * (2f * worldRadius));

        internal override Vector3 Closest(Vector3 position)
        {
            Vector3 offset = position - worldCenter;
            return offset.magnitude <= worldRadius ? position : worldCenter + offset.normalized * worldRadius;
        }

        internal override bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 offset = origin - worldCenter;
            float r = worldRadius;
            float b = Vector3.Dot(offset, direction);
            float c = offset.sqrMagnitude - r * r;
            float discriminant = b * b - c;
            if (c <= 0f || b > 0f || discriminant < 0f) return false;
            distance = -b - (float)Math.Sqrt(discriminant);
            normal = (origin + direction * distance - worldCenter).normalized;
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] private Vector3 centerValue = Vector3.zero;
        [SerializeField] private float radiusValue = 0.5f;
        [SerializeField] private float heightValue = 2f;
        [SerializeField] private int directionValue = 1;

        public Vector3 center
        {
            get => centerValue;
            set => centerValue = value;
        }

        public float radius
        {
            get => radiusValue;
            set => radiusValue = value;
        }

        public float height
        {
            get => heightValue;
            set => heightValue = value;
        }

        /// <summary>The capsule's axis: 0 for X, 1 for Y, 2 for Z.</summary>
        public int direction
        {
            get => directionValue;
            set => directionValue = value;
        }

        internal override Bounds LocalBounds()
        {
            float r = Math.Abs(radiusValue);
            var size = new Vector3(2f * r, 2f * r, 2f * r);
            size[Mathf.Clamp(directionValue, 0, 2)] = Math.Max(Math.Abs(heightValue), 2f * r);
            return new Bounds(centerValue, size);
        }
    }

    public class MeshCollider : Collider
    {
        [SerializeField] private Mesh mesh;

        public Mesh sharedMesh
        {
            get => mesh;
            set => mesh = value;
        }

        /// <summary>A mesh collider without a mesh touches nothing.</summary>
        internal override bool hasShape => mesh != null;

        internal override Bounds LocalBounds() => mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
    }

    /// <summary>An upright capsule moved by Move, not by the physics step.</summary>
    public class CharacterController : Collider
    {
        private const float ContactOffset = 0.001f;

        [SerializeField] private Vector3 center = Vector3.zero;
        [SerializeField] private float radius = 0.5f;
        [SerializeField] private float height = 2f;
        [SerializeField] private float stepOffset = 0.3f;

        /// <summary>Whether the last Move ended standing on a collider.</summary>
        public bool isGrounded { get; private set; }

        internal override Bounds LocalBounds()
        {
            float r = Math.Abs(radius);
            return new Bounds(center, new Vector3(2f * r, Math.Max(Math.Abs(height), 2f * r), 2f * r));
        }

        /// <summary>Moves the transform by motion. Moving level or down, the bottom stops on the highest
        /// top of the non-trigger colliders under it that is at most a step above where it started;
        /// it is then grounded. Walls do not stop it.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            float startBottom = bounds.min.y;
            transform.position += motion;
            isGrounded = false;
            if (motion.y > 0f) return CollisionFlags.None;
            Bounds moved = bounds;
            float? top = Physics.SupportTop(this, moved, startBottom + stepOffset);
            if (top == null || top.Value < moved.min.y - ContactOffset) return CollisionFlags.None;
            if (top.Value > moved.min.y) transform.position += Vector3.up * (top.Value - moved.min.y);
            isGrounded = true;
            return CollisionFlags.Below;
        }
    }

    public class Rigidbody : Component
    {
        [SerializeField] private bool kinematic;

        /// <summary>Kept as set; the stand-in moves no body by forces or gravity.</summary>
        public bool isKinematic
        {
            get => kinematic;
            set => kinematic = value;
        }
    }
}
