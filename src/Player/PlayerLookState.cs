/*
 * Turns the controller's yaw by the camera look input while the cursor is locked and there is no
 * move input.
 */
using Services.StateMachine;

namespace Player
{
    public class PlayerLookState : StateBase<PlayerControllerMachine>
    {
        public PlayerLookState(PlayerControllerMachine playerControllerMachine) : base(playerControllerMachine)
        {
        }
        public override void Update()
        {
            base.Update();
            // Unlocking the cursor or starting to move hands back to idle, and idle then decides
            // between move and other states.
            if (!stateMachine.PlayerControllerInputData.CursorLocked || stateMachine.PlayerControllerInputData.IsMoving())
            {
                stateMachine.ChangeState<PlayerControllerMachine>(new PlayerIdleState(stateMachine));
            }
            // Each frame's rotation is the look delta scaled by rotationSpeed and the frame time.
            stateMachine.RotateCamera(stateMachine.PlayerControllerInputData.CameraLookDelta());
        }
    }
}
