/*
 * Handles walking and running: it picks the animation from the run flag and the forward or
 * backward input, then turns, moves and applies gravity each frame.
 */
using Services.StateMachine;
using UnityEngine;

namespace Player
{
    public class PlayerMoveState : StateBase<PlayerControllerMachine>
    {
        public PlayerMoveState(PlayerControllerMachine playerControllerMachine) : base(playerControllerMachine)
        {
        }
        private Vector3 bodyLookVector => stateMachine.PlayerControllerInputData.BodyLookVector();
        private float moveDirectionY => stateMachine.PlayerControllerInputData.MoveDirectionY();
        private float cameraLookDelta => stateMachine.PlayerControllerInputData.CameraLookDelta();
        private bool running => stateMachine.PlayerControllerInputData.Running;
        public override void Update()
        {
            base.Update();
            // A jump press leaves through idle, and idle then starts the jump on its next update.
            if (!stateMachine.PlayerControllerInputData.IsMoving() || stateMachine.PlayerControllerInputData.Jumping)
            {
                stateMachine.ChangeState<PlayerControllerMachine>(new PlayerIdleState(stateMachine));
                return;
            }
            // Running backwards plays its own animation. With zero forward input, none of the
            // branches run and the animator keeps its previous values.
            if (running && moveDirectionY > 0)
            {
                stateMachine.RunForwardAnimation();
            }
            else if (running && moveDirectionY < 0)
            {
                stateMachine.RunBackwardAnimation();
            }
            else if (moveDirectionY > 0)
            {
                stateMachine.WalkForwardAnimation();
            }
            else if (moveDirectionY < 0)
            {
                stateMachine.WalkBackwardAnimation();
            }

            stateMachine.RotateBody(bodyLookVector);
            stateMachine.RotateCamera(cameraLookDelta);
            stateMachine.Move(moveDirectionY);
            // Full gravity every frame keeps the controller pressed to the ground while moving.
            stateMachine.Gravity(1f);
        }
    }
}
