using Services.StateMachine;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// Handles a jump. The player rises with a shrinking upward factor and can steer along the
    /// body's forward axis; after a fixed time it hands back to idle, and idle switches to falling
    /// if the player is still in the air.
    /// </summary>
    public class PlayerJumpState : StateBase<PlayerControllerMachine>
    {
        public PlayerJumpState(PlayerControllerMachine playerControllerMachine) : base(playerControllerMachine)
        {
        }
        private float moveDirectionY => stateMachine.PlayerControllerInputData.MoveDirectionY();
        private float jumpTime;
        /// <summary>
        /// Drops by the frame time, so after 0.5 s the rise is about half its starting speed.
        /// </summary>
        private float jumpPower = 1f;
        private float jumpMaxTime = 0.5f;
        public override void OnEnter()
        {
            base.OnEnter();
            stateMachine.JumpAnimation();
        }
        public override void Update()
        {
            base.Update();
            // The check uses the time from before this frame's increment, so the hand-over comes
            // on the first frame after more than 0.5 s has built up.
            if (jumpTime > jumpMaxTime)
            {
                stateMachine.ChangeState<PlayerControllerMachine>(new PlayerIdleState(stateMachine));
            }
            jumpTime += Time.deltaTime;
            jumpPower -= Time.deltaTime;
            stateMachine.MoveUp(jumpPower);
            stateMachine.Move(moveDirectionY);
        }
    }
}
