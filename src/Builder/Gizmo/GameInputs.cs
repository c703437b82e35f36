/*
 * Groups the builder's eight input actions so that they are switched on and off together: Enable
 * and Disable both walk the one list that All builds.
 */
using UnityEngine.InputSystem;

/// <summary>
/// The input-actions class the engine generates from the project's actions; each action is named
/// after itself and gets its bindings from the host.
/// </summary>
public class GameInputs
{
    /// <summary>
    /// Created once for each GameInputs, so every read of Builder returns the same actions and
    /// their state.
    /// </summary>
    public BuilderActions Builder { get; } = new BuilderActions();

    public class BuilderActions
    {
        public InputAction CancelSelection { get; } = new InputAction("CancelSelection");
        public InputAction CameraSpeed { get; } = new InputAction("CameraSpeed");
        public InputAction CameraMovement { get; } = new InputAction("CameraMovement");
        public InputAction CameraLook { get; } = new InputAction("CameraLook");
        public InputAction CameraZoom { get; } = new InputAction("CameraZoom");
        public InputAction CameraDrag { get; } = new InputAction("CameraDrag");
        public InputAction ClickPosition { get; } = new InputAction("ClickPosition");
        public InputAction ClickDrag { get; } = new InputAction("ClickDrag");

        /// <summary>
        /// Builds a new array on every read, holding the same action instances the properties made
        /// once; an action left out of this list is skipped by both Enable and Disable.
        /// </summary>
        private InputAction[] All => new[] { CancelSelection, CameraSpeed, CameraMovement, CameraLook, CameraZoom, CameraDrag, ClickPosition, ClickDrag };

        public void Enable()
        {
            foreach (InputAction action in All)
            {
                action.Enable();
            }
        }

        public void Disable()
        {
            foreach (InputAction action in All)
            {
                action.Disable();
            }
        }
    }
}
