/*
 * Sets up the local player's walking on an object that already has a CharacterController.
 * BuildPlayer centers the controller and adds the Body child with its animator and step sounds. It
 * adds the input data and a controller machine tuned with speeds, jump and gravity. It also
 * creates a third-person follow camera whose distance and arm height two player components adjust
 * within set ranges. BuildMultiplayer later reads Body and these components, so this method runs
 * first.
 */
using Core;
using Player;
using StandIn;
using Unity.Cinemachine;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// What walking needs on the city's player: the controller machine and its input, the body with
    /// the animator and the step sounds, the follow camera's arm with zoom and lift, the cursor lock.
    /// </summary>
    public sealed partial class CityWorld
    {
        public CursorManager CursorManager;
        public CinemachineThirdPersonFollow PlayerFollowCamera;

        private void BuildPlayer(GameObject player)
        {
            CursorManager ??= Host.CreateAsset<CursorManager>();
            var controller = player.GetComponent<CharacterController>();
            // A center at y 1 puts the capsule's middle one unit above the player's origin.
            Host.Set(controller, "center", new Vector3(0f, 1f, 0f));
            var body = new GameObject("Body", typeof(Animator), typeof(PlayerSounds));
            body.transform.SetParent(player.transform, false);
            Host.Set(body.GetComponent<PlayerSounds>(), "landingAudioClip", Host.AudioClip("Land", 0.5f));
            Host.Set(body.GetComponent<PlayerSounds>(), "footstepAudioClips", new[] { Host.AudioClip("Step1", 0.3f), Host.AudioClip("Step2", 0.3f) });
            var input = player.AddComponent<PlayerControllerInputData>();
            var machine = player.AddComponent<PlayerControllerMachine>();
            Host.Set(machine, "characterController", controller);
            Host.Set(machine, "characterBody", body);
            // Walk speed 2, run speed 5, turn speed 10, jump power 4 and gravity 9.81, the
            // standard value in metres per second squared.
            Host.Set(machine, "walkSpeed", 2f);
            Host.Set(machine, "runSpeed", 5f);
            Host.Set(machine, "rotationSpeed", 10f);
            Host.Set(machine, "jumpPower", 4f);
            Host.Set(machine, "gravity", 9.81f);
            Host.Set(machine, "PlayerControllerInputData", input);
            PlayerFollowCamera = new GameObject("PlayerFollowCamera").AddComponent<CinemachineThirdPersonFollow>();
            // Distance 4 lies inside the zoom's 2 to 8 range and arm length 1 inside the lift's 0
            // to 3 range, so both start inside the ranges set below.
            PlayerFollowCamera.CameraDistance = 4f;
            PlayerFollowCamera.VerticalArmLength = 1f;
            var zoom = player.AddComponent<PlayerCameraZoom>();
            Host.Set(zoom, "cinemachineThirdPersonFollow", PlayerFollowCamera);
            Host.Set(zoom, "speed", 10f);
            Host.Set(zoom, "min", 2f);
            Host.Set(zoom, "max", 8f);
            var arm = player.AddComponent<PlayerCameraXRotation>();
            Host.Set(arm, "cinemachineThirdPersonFollow", PlayerFollowCamera);
            Host.Set(arm, "speed", 5f);
            Host.Set(arm, "min", 0f);
            Host.Set(arm, "max", 3f);
            Host.Set(player.AddComponent<PlayerLockCursor>(), "cursorManager", CursorManager);
        }
    }
}
