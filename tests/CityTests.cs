/*
 * Drives the city scene's player with input messages sent the way PlayerInput sends them, then
 * checks its state machine, position, animator parameters, camera arm and zoom, cursor lock and
 * footstep sounds. CityPlayerTest loads GangnamCity on its own and waits until the player is
 * grounded and idle, so every WalkingTests case starts from the same standing pose. Each test
 * sends inputs, advances a counted number of frames or runs until a condition holds, then asserts.
 * The expected positions are tied to those frame counts, so changing a count changes the expected
 * values.
 */
using Player;
using StandIn;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The city scene loaded alone, its player standing idle at the origin.</summary>
    public abstract class CityPlayerTest : CityTest
    {
        protected readonly GameObject player;
        /// <summary>
        /// The player's state machine; the tests read its CurrentState to see which state the
        /// inputs led to.
        /// </summary>
        protected readonly PlayerControllerMachine machine;

        protected CityPlayerTest()
        {
            World.BuildScenes();
            // The scene is started directly rather than through sign-in, so no server round trip
            // is needed before the player exists.
            Host.StartScene("GangnamCity");
            Host.Frame();
            player = GameObject.Find("Player");
            machine = player.GetComponent<PlayerControllerMachine>();
            // Waiting for both idle and grounded keeps the first assertions from racing the
            // player's initial settle onto the ground.
            Host.RunUntil(() => machine.CurrentState is PlayerIdleState && machine.IsGrounded());
        }
    }

    /// <summary>Walking: the city scene's player driven by the input messages PlayerInput sends.</summary>
    public class WalkingTests : CityPlayerTest
    {
        private readonly Animator animator;

        public WalkingTests()
        {
            animator = player.GetComponentInChildren<Animator>();
        }

        /// <summary>
        /// Inputs go to the player object as messages, the same path PlayerInput uses, so the
        /// controller code under test is the real receiver.
        /// </summary>
        private void Send(string action, object value) => Host.SendInput(player, action, value);

        private float Speed => animator.GetFloat("Speed");

        private float MotionSpeed => animator.GetFloat("MotionSpeed");

        [Fact]
        public void MoveAndRunGoForwardAndBackWithTheAnimatorsSpeeds()
        {
            Send("Move", new Vector2(0f, 1f));
            Host.Frame();
            Assert.IsType<PlayerMoveState>(machine.CurrentState);
            Host.Frames(50);
            // Fifty walking frames reach z 2. Fifty more with Run held reach z 7, which adds 5, so
            // running covers two and a half times the walking distance per frame.
            Assert.Equal(2f, player.transform.position.z, 3);
            Assert.Equal((1f, 1f), (Speed, MotionSpeed));

            Send("Run", true);
            Host.Frames(50);
            Assert.Equal(7f, player.transform.position.z, 3);
            Assert.Equal((2f, 1.2f), (Speed, MotionSpeed));

            // Run is still held here, so going from z 7 back to z 2 shows that running backward
            // covers the same 5 units as running forward, with Speed reported as -1.
            Send("Move", new Vector2(0f, -1f));
            Host.Frames(50);
            Assert.Equal(2f, player.transform.position.z, 3);
            Assert.Equal((-1f, 1.5f), (Speed, MotionSpeed));

            Send("Move", Vector2.zero);
            Host.Frames(2);
            Assert.IsType<PlayerIdleState>(machine.CurrentState);
            Assert.Equal((0f, 1f), (Speed, MotionSpeed));
            Assert.Equal(0f, player.transform.position.y, 4);
        }

        [Fact]
        public void JumpRisesThenFallsUnderGravityUntilItLands()
        {
            Send("Jump", true);
            // Jump is released after one frame so that a held button cannot start a second jump
            // after landing.
            Host.Frame();
            Send("Jump", false);
            Assert.IsType<PlayerJumpState>(machine.CurrentState);
            Assert.True(animator.GetBool("Jump"));

            float top = 0f;
            // The lambda records the highest y as a side effect while it waits. Requiring top
            // above 0 means a Fall state seen before the player leaves the ground is not taken as
            // the descent.
            Host.RunUntil(() => (top = Mathf.Max(top, player.transform.position.y)) > 0f && machine.CurrentState is PlayerFallState);
            Assert.True(top > 1f, top.ToString());
            Assert.True(animator.GetBool("FreeFall") && !animator.GetBool("Jump"));

            Host.RunUntil(() => machine.CurrentState is PlayerIdleState);
            Assert.Equal(0f, player.transform.position.y, 4);
            Assert.True(animator.GetBool("Grounded") && !animator.GetBool("FreeFall"));
        }

        [Fact]
        public void LockTurnsTheControllerAndLiftsTheArmOnlyWhileHeld()
        {
            // Before Lock is held, looking neither turns the player nor moves the arm, and the
            // cursor stays free.
            Send("Look", new Vector2(10f, 0.1f));
            Host.Frames(5);
            Assert.Equal(0f, player.transform.eulerAngles.y, 3);
            Assert.Equal(1f, World.PlayerFollowCamera.VerticalArmLength);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);

            Send("Lock", true);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Send("Look", new Vector2(10f, 2f));
            // The arm moves as soon as the message arrives: with y 2 it loses 2 × 5 × deltaTime
            // from its starting length of 1.
            Assert.Equal(1f - 2f * 5f * Time.deltaTime, World.PlayerFollowCamera.VerticalArmLength, 4);
            Host.Frame();
            Assert.IsType<PlayerLookState>(machine.CurrentState);
            Host.Frames(10);
            Assert.Equal(20f, player.transform.eulerAngles.y, 3);
            // Huge look values in either direction show the arm is clamped to the range 0 to 3.
            Send("Look", new Vector2(0f, -1000f));
            Assert.Equal(3f, World.PlayerFollowCamera.VerticalArmLength);
            Send("Look", new Vector2(0f, 1000f));
            Assert.Equal(0f, World.PlayerFollowCamera.VerticalArmLength);

            Send("Lock", false);
            Host.Frames(2);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Assert.IsType<PlayerIdleState>(machine.CurrentState);
        }

        [Fact]
        public void ZoomStaysWithinItsRangeAndOnlyWithTheMouseInTheWindow()
        {
            // With the mouse not yet inside the window, zoom leaves the distance at its starting
            // 4.
            Send("Zoom", 1f);
            Assert.Equal(4f, World.PlayerFollowCamera.CameraDistance);

            Host.MoveMouse(new Vector2(960f, 540f));
            Send("Zoom", 1f);
            // Inside the window a zoom of 1 adds 10 × deltaTime. The two huge values that follow
            // show the distance is clamped between 2 and 8.
            Assert.Equal(4f + 10f * Time.deltaTime, World.PlayerFollowCamera.CameraDistance, 4);
            Send("Zoom", 1000f);
            Assert.Equal(8f, World.PlayerFollowCamera.CameraDistance);
            Send("Zoom", -1000f);
            Assert.Equal(2f, World.PlayerFollowCamera.CameraDistance);
        }

        [Fact]
        public void DisabledInputNeitherMovesRunsNorJumps()
        {
            var input = player.GetComponent<PlayerControllerInputData>();
            Vector3 start = player.transform.position;
            // Move, Run and Jump are all sent while input is disabled. Nothing moves, and the
            // Running and Jumping flags stay false.
            input.Disable();
            Send("Move", new Vector2(0f, 1f));
            Send("Run", true);
            Send("Jump", true);
            Host.Frames(10);
            Assert.IsType<PlayerIdleState>(machine.CurrentState);
            Assert.Equal(start, player.transform.position);
            Assert.False(input.Running || input.Jumping);

            // No Move is sent again here, so reaching the move state one frame after Enable shows
            // the direction sent while disabled was kept.
            input.Enable();
            Host.Frame();
            Assert.IsType<PlayerMoveState>(machine.CurrentState);
        }

        [Theory]
        [InlineData("OnFootstep", 0.6f, "Step")]
        [InlineData("OnFootstep", 0.5f, null)]
        [InlineData("OnLand", 0.6f, "Land")]
        [InlineData("OnLand", 0.5f, null)]
        public void SoundsPlayOnlyForClipsWeighingOverAHalf(string function, float weight, string clip)
        {
            // Weights of 0.6 and 0.5 bracket the threshold: exactly a half plays nothing, so only
            // weights strictly above a half play a sound.
            Host.SendAnimationEvent(animator, function, weight);

            // The played source is found by the object name Unity gives the temporary object of a
            // one-shot clip. Trailing 1s and 2s are trimmed so numbered variants of a clip all
            // compare as "Step" or "Land".
            AudioSource played = GameObject.Find("One shot audio")?.GetComponent<AudioSource>();
            Assert.Equal(clip, played?.clip.name.TrimEnd('1', '2'));
            if (played != null) Assert.Equal((0.5f, player.transform.position), (played.volume, played.transform.position));
        }
    }
}
