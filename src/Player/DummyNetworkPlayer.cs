using Core;
using Belvevik.DTO;
using SignalR;
using System.Collections.Concurrent;
using System.Linq;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace Player
{
    public class DummyNetworkPlayer : MonoBehaviour
    {
        [SerializeField]
        private UltraverseSignalRClient ultraverseSignalRClient;
        [SerializeField]
        private NetworkPlayerAvatarEquipment networkPlayerAvatarEquipment;

        [SerializeField]
        private LayerMask groundLayer;

        /// <summary>
        /// Holds updates between the world-update handler, which enqueues, and Update, which
        /// dequeues.
        /// </summary>
        private  ConcurrentQueue<PlayerInformation> updateBuffer = new ConcurrentQueue<PlayerInformation>();

        /// <summary>
        /// Assigned by NetworkPlayerManager and compared with each PlayerInformation.Id.
        /// </summary>
        public string Id { get; set; }

        private Animator animator;

        public Animator Animator
        {
            get
            {
                // Looked up on each access until the avatar exists, then cached.
                if (animator == null)
                {
                    animator = networkPlayerAvatarEquipment?.CurrentAvatar?.GetComponentInChildren<Animator>();
                }

                return animator;
            }
        }

        /// <summary>
        /// Seconds elapsed since the current blend segment began; it is reset to 0 when a new entry
        /// is taken.
        /// </summary>
        private float interpolation;
        private Vector3 fromPosition;
        private Vector3 toPosition;
        private Quaternion fromRotation;
        private Quaternion toRotation;

        private bool grounded;
        /// <summary>
        /// Offset of the grounded-check capsule's lower end, 0.5 below the transform.
        /// </summary>
        private Vector3 capsuleCenter = new Vector3(0, 0.5f, 0);
        private void Awake()
        {
            // With equal endpoints, the first Updates leave the transform where it was placed.
            fromPosition = transform.position;
            toPosition = transform.position;
            fromRotation = transform.rotation;
            toRotation = transform.rotation;
        }
        private void OnEnable()
        {
            ultraverseSignalRClient.OnWorldUpdate += OnWorldUpdate;
        }
        private void OnDisable()
        {
            ultraverseSignalRClient.OnWorldUpdate -= OnWorldUpdate;
        }

        private void OnWorldUpdate(World world)
        {
            // Entries for other players are ignored, and a null world or player list queues
            // nothing.
            var update = world?.PlayersInformation?.FirstOrDefault(x => x.Id == Id);
            if(update == null)
            {
                return;
            }
            updateBuffer.Enqueue(update);
        }
        private void Update()
        {
            interpolation += Time.deltaTime;

            // t is elapsed time over 0.15 s, clamped to [0, 1]. For example, 0.06 s gives t = 0.4,
            // so the position is 40% of the way to the target.
            float t = interpolation / 0.15f;
            t = t > 1 ? 1 : t;
            t = t < 0 ? 0 : t;

            var position = Vector3.Lerp(fromPosition, toPosition, t);
            transform.rotation = Quaternion.Lerp(fromRotation, toRotation, t);

            // This frame's step must be measured before the position is overwritten.
            var movementVector = position - transform.position;
            transform.position = position;

            // Normally a new entry is taken only when the segment is complete. With three or more
            // waiting, one is taken early so that the lag does not keep growing.
            if (updateBuffer.Count > 2 || (t >= 1 && updateBuffer.Count > 0))
            {
                if (!updateBuffer.TryDequeue(out var update))
                {
                    return;
                }

                // The new segment starts from the current position rather than the old target, so
                // a cut-short segment continues without a jump.
                fromPosition = transform.position;
                toPosition = update.Position.ToUnityVector3();
                fromRotation = transform.rotation;
                // A LookAt of 0 keeps the current facing. Any other value is a yaw in degrees
                // about world up.
                toRotation = update.LookAt == 0 ? transform.rotation : Quaternion.AngleAxis(update.LookAt, Vector3.up);
                interpolation = 0;

                // JumpAndGravity reads the grounded flag left by the previous check, and
                // GroundedCheck then refreshes it.
                JumpAndGravity(update);
                GroundedCheck();
                Move(update.Speed, movementVector);
            }
        }
        private void GroundedCheck()
        {
            if (Animator == null)
            {
                return;
            }
            // The capsule has radius 0.25 and runs from 0.5 below the transform to the transform.
            // Any ground-layer collider touching it counts, and triggers are ignored.
            grounded = Physics.OverlapCapsule(transform.position - capsuleCenter, transform.position, .25f, groundLayer.value, QueryTriggerInteraction.Ignore).Length > 0;
            Animator?.SetBool("Grounded", grounded);
        }
        private void JumpAndGravity(PlayerInformation update)
        {
            if (Animator == null)
            {
                return;
            }
            // On the ground, Jump and FreeFall are cleared and Jump is set only when the update
            // reports a jump. In the air, FreeFall is set.
            if (grounded)
            {
                Animator?.SetBool("Jump", false);
                Animator?.SetBool("FreeFall", false);
                if (update.IsJumping)
                {
                    Animator?.SetBool("Jump", true);
                }
            }
            else
            {
                Animator?.SetBool("FreeFall", true);
            }
        }
        private void Move(float speed, Vector3 velocity)
        {
            if (Animator == null)
            {
                return;
            }
            // Speed comes from the update, and MotionSpeed is held at 1.
            Animator?.SetFloat("Speed", speed);
            Animator?.SetFloat("MotionSpeed", 1f);
        }
    }
}
