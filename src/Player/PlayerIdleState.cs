using Services.StateMachine;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The resting state: it resets the animator on entry and each frame picks the next state from
    /// grounding and input.
    /// </summary>
    public class PlayerIdleState : StateBase<PlayerControllerMachine>
    {
        public PlayerIdleState(PlayerControllerMachine playerControllerMachine) : base(playerControllerMachine)
        {
        }
        private PlayerControllerInputData playerControllerInputData =>
            stateMachine.PlayerControllerInputData;
        public override void OnEnter()
        {
            base.OnEnter();
            stateMachine.IdleAndResetAnimations();
        }
        public override void Update()
        {
            base.Update();
            // Checks run in priority order, falling then jump then move then look. Each one
            // returns, so at most one transition happens per frame.
            if (!stateMachine.IsGrounded())
            {
                stateMachine.ChangeState<PlayerControllerMachine>(new PlayerFallState(stateMachine));
                return;
            }
            if (playerControllerInputData.Jumping)
            {
                stateMachine.ChangeState<PlayerControllerMachine>(new PlayerJumpState(stateMachine));
                return;
            }
            if (playerControllerInputData.IsMoving())
            {
                stateMachine.ChangeState<PlayerControllerMachine>(new PlayerMoveState(stateMachine));
                return;
            }
            if (playerControllerInputData.IsLooking())
            {
                stateMachine.ChangeState<PlayerControllerMachine>(new PlayerLookState(stateMachine));
                return;
            }
            // With no input, the body is kept facing the controller's forward direction.
            stateMachine.RotateBody(Vector3.forward);
        }
    }
}
