/*
 * Drives the player's CharacterController through a state machine. Idle, move, jump, fall and look
 * states call its movement, rotation and animation helpers each frame and read
 * PlayerControllerInputData to choose transitions. Movement is per frame and scaled by
 * Time.deltaTime. The controller object carries the yaw turned by the camera look, and the child
 * body carries the facing set by the move direction.
 */
using Services.StateMachine;
using UnityEngine;

namespace Player
{
    public class PlayerControllerMachine : StateMachineBase
    {
        [SerializeField]
        private CharacterController characterController;
        [SerializeField]
        private GameObject characterBody;
        [SerializeField]
        private float walkSpeed;
        [SerializeField]
        private float runSpeed;
        [SerializeField]
        private float rotationSpeed;
        [SerializeField]
        private float jumpPower;
        [SerializeField]
        private float gravity;
        /// <summary>
        /// Chosen from the running flag alone, whether or not the player is moving.
        /// </summary>
        public float CurrentSpeed
        {
            get
            {
                if (!PlayerControllerInputData.Running)
                {
                    return walkSpeed;
                }

                return runSpeed;
            }
        }
        /// <summary>
        /// This is an exact type match, so a subclass of PlayerMoveState would not count.
        /// </summary>
        public bool IsMoving => CurrentState?.GetType() == typeof(PlayerMoveState);
        public bool IsJumping => CurrentState?.GetType() == typeof(PlayerJumpState);
        [field: SerializeField]
        public PlayerControllerInputData PlayerControllerInputData { get; private set; }
        /// <summary>
        /// Found lazily because the animator sits on a child of the body object.
        /// </summary>
        private Animator animator;
        /// <summary>
        /// Parameter names are hashed once and shared by all instances.
        /// </summary>
        private static readonly int Speed = Animator.StringToHash("Speed");
        private static readonly int MotionSpeed = Animator.StringToHash("MotionSpeed");
        private static readonly int Jump = Animator.StringToHash("Jump");
        private static readonly int Grounded = Animator.StringToHash("Grounded");
        private static readonly int FreeFall = Animator.StringToHash("FreeFall");
        public Animator Animator
        {
            get
            {
                if (animator == null)
                {
                    animator = characterBody.GetComponentInChildren<Animator>();
                }
                return animator;
            }
        }
        /// <summary>
        /// Idle is the starting state. Idle then moves to fall, jump, move or look as input and
        /// grounding require.
        /// </summary>
        private void Start()
        {
            ChangeState<PlayerControllerMachine>(new PlayerIdleState(this));
        }
        /// <summary>
        /// Moves along the body's forward axis by a signed amount: with walkSpeed 2, amount -1 and
        /// a 0.02 s frame, the player moves 0.04 units backwards.
        /// </summary>
        public void Move(float amount)
        {
            characterController.Move(amount * CurrentSpeed * Time.deltaTime * characterBody.transform.forward);
        }

        /// <summary>
        /// Upward step is amount times jumpPower times the frame time. The jump state passes a
        /// shrinking amount, so the rise slows.
        /// </summary>
        public void MoveUp(float amount)
        {
            characterController.Move(amount * jumpPower * Time.deltaTime * characterBody.transform.up);
        }
        /// <summary>
        /// Only yaw is kept, and pitch and roll are reset to zero. With rotationSpeed 5, angle 10
        /// and a 0.02 s frame, the yaw grows by 1 degree.
        /// </summary>
        public void RotateCamera(float angle)
        {
            characterController.transform.rotation =
                Quaternion.Euler(0, characterController.transform.rotation.eulerAngles.y + angle *
                                    rotationSpeed * Time.deltaTime, 0);
        }
        /// <summary>
        /// Sets the rotation relative to the controller, so Vector3.forward lines the body up with
        /// the controller's facing.
        /// </summary>
        public void RotateBody(Vector3 rotation)
        {
            characterBody.transform.localRotation = Quaternion.LookRotation(rotation);
        }
        /// <summary>
        /// Moves down at a steady rate scaled by power; no falling velocity builds up between
        /// frames.
        /// </summary>
        public void Gravity(float power)
        {
            characterController.Move(power * gravity * Time.deltaTime * Vector3.down);
        }
        public bool IsGrounded()
        {
            return characterController.isGrounded;
        }

        /// <summary>
        /// MotionSpeed is left as it was, so a value set by a run stays until
        /// IdleAndResetAnimations.
        /// </summary>
        public void WalkForwardAnimation()
        {
            Animator?.SetFloat(Speed, 1);
        }

        public void RunForwardAnimation()
        {
            Animator?.SetFloat(MotionSpeed, 1.2f);
            Animator?.SetFloat(Speed, 2);
        }

        public void WalkBackwardAnimation()
        {
            Animator?.SetFloat(Speed, -1);
        }

        /// <summary>
        /// Uses the same Speed as walking backwards and differs only in MotionSpeed.
        /// </summary>
        public void RunBackwardAnimation()
        {
            Animator?.SetFloat(MotionSpeed, 1.5f);
            Animator?.SetFloat(Speed, -1);
        }

        public void JumpAnimation()
        {
            Animator?.SetBool(Jump, true);
            Animator?.SetBool(Grounded, false);
            Animator?.SetBool(FreeFall, false);
        }

        public void FallAnimation()
        {
            Animator?.SetBool(Jump, false);
            Animator?.SetBool(Grounded, false);
            Animator?.SetBool(FreeFall, true);
        }

        /// <summary>
        /// Puts every parameter the other helpers touch back to its grounded, standing value.
        /// </summary>
        public void IdleAndResetAnimations()
        {
            Animator?.SetFloat(Speed, 0);
            Animator?.SetFloat(MotionSpeed, 1);
            Animator?.SetBool(Jump, false);
            Animator?.SetBool(FreeFall, false);
            Animator?.SetBool(Grounded, true);
        }
    }
}
