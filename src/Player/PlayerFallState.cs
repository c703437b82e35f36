using Services.StateMachine;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// Handles falling. A fall factor grows each frame, drives gravity and allows steering along
    /// the body's forward axis until it reaches full strength. Reaching the ground switches back to
    /// idle.
    /// </summary>
    public class PlayerFallState : StateBase<PlayerControllerMachine>
    {
        public PlayerFallState(PlayerControllerMachine playerControllerMachine) : base(playerControllerMachine)
        {
        }
        private float moveDirectionY => stateMachine.PlayerControllerInputData.MoveDirectionY();
        private float fallPower;
        public override void OnEnter()
        {
            base.OnEnter();
            stateMachine.FallAnimation();
        }
        public override void Update()
        {
            base.Update();
            if (stateMachine.IsGrounded())
            {
                stateMachine.ChangeState<PlayerControllerMachine>(new PlayerIdleState(stateMachine));
            }
            // Grows at 2 per second, clamped to 0..1, so full gravity is reached after 0.5 s.
            fallPower += 2 * Time.deltaTime;
            fallPower = Mathf.Clamp(fallPower, 0, 1);
            stateMachine.Gravity(fallPower);
            // Forward or backward steering is only allowed while the fall is still speeding up.
            if (fallPower != 1)
            {
                stateMachine.Move(moveDirectionY);
            }
        }
    }
}
