/*
 * Unit tests for the dispatcher, the file picker and the Utilities extension methods, each running
 * under WorldTest's host so frames advance only when a test asks. The dispatcher tests call
 * registered wrappers from pool threads or the frame thread and check that the callbacks run on
 * the frame thread at the next frame. They also check that results and exceptions reach both
 * blocking and awaiting callers, and that a queued call survives a disable and re-enable. The
 * utility tests build colliders and primitives with known positions, scales and yaws, then check
 * bounds, fitting, rotation and conversion results against worked values.
 */
using System;
using System.Threading.Tasks;
using Core;
using Cysharp.Threading.Tasks;
using StandIn;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DispatcherTests : WorldTest
    {
        [Fact]
        public void CallFromAnotherThreadRunsOnTheFrameThreadAtTheNextFrame()
        {
            var manager = Host.CreateAsset<DispatcherManager>();
            int frameThread = Environment.CurrentManagedThreadId;
            int ranOn = 0;
            // The callback stores the current thread id times x. With x = 1 this is the thread id
            // itself, and 0 means it has not run yet.
            Action<int> wrapped = manager.RegisterMainThread<int>(x => ranOn = Environment.CurrentManagedThreadId * x);

            // Calling from a pool thread returns without running the callback, which waits in the
            // queue until the next frame.
            Task.Run(() => wrapped(1)).Wait();
            Assert.Equal(0, ranOn);

            Host.Frame();
            Assert.Equal(frameThread, ranOn);
        }

        [Fact]
        public void BlockingFuncHandsBackTheCallbacksValue()
        {
            var manager = Host.CreateAsset<DispatcherManager>();
            Func<int, int> wrapped = manager.RegisterMainThread<int, int>(x => x * 2);

            // The blocking wrapper is called on a pool thread, leaving the test's thread free to
            // run the frames that process the call.
            Task<int> call = Task.Run(() => wrapped(21));
            Host.RunUntil(() => call.IsCompleted);

            Assert.Equal(42, call.Result);
        }

        [Fact]
        public void AsyncFormHandsBackTheCallbacksValue()
        {
            var manager = Host.CreateAsset<DispatcherManager>();
            Func<string, Task<string>> wrapped = manager.RegisterMainThreadAsync<string, string>(x => x + "!");

            Task<string> call = wrapped("done");
            // Called on the frame thread, the async form still returns an incomplete task and
            // finishes only after a frame.
            Assert.False(call.IsCompleted);
            Host.RunUntil(() => call.IsCompleted);

            Assert.Equal("done!", call.Result);
        }

        [Fact]
        public void ThrowingCallbackFaultsTheBlockingAndTheAwaitingCaller()
        {
            var manager = Host.CreateAsset<DispatcherManager>();
            Func<int> blocking = manager.RegisterMainThread<int>(() => throw new InvalidOperationException());

            Task<int> call = Task.Run(() => blocking());
            Task<int> awaiting = manager.RegisterMainThreadAsync<int>(() => throw new InvalidOperationException())();
            Host.RunUntil(() => call.IsCompleted && awaiting.IsCompleted, 5);

            // Task.Run's AggregateException holds whatever blocking() threw, and that in turn
            // holds the original exception, so the blocking form rethrows it wrapped. The awaiting
            // task faults with the original exception one level down.
            Assert.IsType<InvalidOperationException>(call.Exception.InnerException.InnerException);
            Assert.IsType<InvalidOperationException>(awaiting.Exception.InnerException);
        }

        [Fact]
        public void QueuedCallStillRunsAfterTheDispatcherIsDisabledAndEnabled()
        {
            var manager = Host.CreateAsset<DispatcherManager>();
            bool ran = false;
            // The wrapper is called right away, so the call is already queued before the behaviour
            // is switched off and on.
            manager.RegisterMainThread(() => { ran = true; })();

            manager.DispatcherBehavior.enabled = false;
            manager.DispatcherBehavior.enabled = true;
            Host.Frame();

            Assert.True(ran);
        }
    }

    public class FileUploadDownloadTests : WorldTest
    {
        [Fact]
        public void CanceledPickGivesNoFile()
        {
            UniTask<FileUploadDownload.FileDetail>.Awaiter pick = Host.CreateAsset<FileUploadDownload>().UploadGLB().GetAwaiter();
            // The next file dialog is answered with no file, as a cancel, so the pick completes
            // with a null result.
            Host.NextFileDialog();
            Host.RunUntil(() => pick.IsCompleted, 5);

            Assert.Null(pick.GetResult());
        }
    }

    public class UtilitiesTests : WorldTest
    {
        private static BoxCollider Box(Vector3 position, Vector3 size, float yaw = 0f)
        {
            var box = new GameObject("box").AddComponent<BoxCollider>();
            box.transform.position = position;
            box.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
            box.size = size;
            return box;
        }

        [Fact]
        public void IsInBoundsTellsInsideAcrossAndOutsideOfARotatedBox()
        {
            // A yaw of 90 makes the 10-long side run along world z, so the block covers z 5 to 15
            // and x 9 to 11.
            BoxCollider block = Box(new Vector3(10f, 0f, 10f), new Vector3(10f, 4f, 2f), 90f);

            Assert.True(block.IsInBounds(Box(new Vector3(10f, 0f, 13f), new Vector3(1f, 1f, 1f)).gameObject));
            // A unit box centred at z 15 straddles the block's edge and counts as out. At x 13 it
            // lies beside the narrow side.
            Assert.False(block.IsInBounds(Box(new Vector3(10f, 0f, 15f), new Vector3(1f, 1f, 1f)).gameObject));
            Assert.False(block.IsInBounds(Box(new Vector3(13f, 0f, 10f), new Vector3(1f, 1f, 1f)).gameObject));
        }

        [Fact]
        public void AddAndFitBoxColliderWrapsTheModelInItsOwnAxes()
        {
            GameObject model = GameObject.CreatePrimitive(PrimitiveType.Cube);
            model.transform.position = new Vector3(3f, 1f, 0f);
            model.transform.localScale = new Vector3(2f, 1f, 4f);
            model.transform.rotation = Quaternion.Euler(0f, 30f, 0f);
            UnityEngine.Object.DestroyImmediate(model.GetComponent<Collider>());

            // Even with a scale of (2, 1, 4) and a 30-degree yaw, the fitted size is (1, 1, 1) and
            // the centre zero, so the collider is fitted in the model's own unscaled axes.
            BoxCollider fitted = model.AddAndFitBoxCollider();

            Assert.True((fitted.size - Vector3.one).magnitude < 1e-4f, fitted.size.ToString());
            Assert.True(fitted.center.magnitude < 1e-4f, fitted.center.ToString());
            Assert.Equal(30f, model.transform.eulerAngles.y, 3);
        }

        [Fact]
        public void TargetWithoutRenderersKeepsItsRotationAndIsInBoundsByItsPosition()
        {
            BoxCollider block = Box(new Vector3(10f, 0f, 10f), new Vector3(10f, 4f, 10f));
            var empty = new GameObject("empty");
            empty.transform.position = new Vector3(12f, 0f, 10f);
            empty.transform.rotation = Quaternion.Euler(0f, 30f, 0f);

            // With no renderers, only the position is tested: x 12 lies inside the block's 5 to
            // 15, and x 20 lies outside.
            Assert.True(block.IsInBounds(empty));
            Assert.Equal(30f, empty.transform.eulerAngles.y, 3);
            empty.transform.position = new Vector3(20f, 0f, 10f);
            Assert.False(block.IsInBounds(empty));
        }

        [Fact]
        public void CalculateLocalBoundsIsRelativeToThePositionInWorldScale()
        {
            GameObject model = GameObject.CreatePrimitive(PrimitiveType.Cube);
            model.transform.position = new Vector3(5f, 2f, 5f);
            model.transform.localScale = new Vector3(2f, 4f, 6f);
            model.transform.rotation = Quaternion.Euler(0f, 45f, 0f);

            Bounds bounds = model.transform.CalculateLocalBounds();

            // The size equals the scale (2, 4, 6) despite the 45-degree yaw, so the bounds are
            // taken in the object's own axes at world scale, and the centre is zero relative to
            // its position.
            Assert.True((bounds.size - new Vector3(2f, 4f, 6f)).magnitude < 1e-4f, bounds.size.ToString());
            Assert.True(bounds.center.magnitude < 1e-4f, bounds.center.ToString());
            Assert.Equal(45f, model.transform.eulerAngles.y, 3);
        }

        [Fact]
        public void RightHandToLeftHandNegatesTheYaw()
        {
            Quaternion rotation = new Vector3(10f, 30f, 0f).RightHandToLeftHand();

            Vector3 euler = rotation.eulerAngles;
            Assert.Equal(10f, euler.x, 3);
            // A yaw of 30 becomes -30, which eulerAngles reports as 330, while x and z are
            // unchanged.
            Assert.Equal(330f, euler.y, 3);
            Assert.Equal(0f, euler.z, 3);
        }

        [Theory]
        [InlineData(1, 1)]
        [InlineData(5, 1)]
        [InlineData(6, 2)]
        [InlineData(7, 3)]
        public void GroupIdToZoneIdPutsTheFirstFiveGroupsInZoneOne(int group, int zone)
        {
            // Groups 1 through 5 map to zone 1, then group 6 to zone 2 and group 7 to zone 3.
            Assert.Equal(zone, group.GroupIdToZoneId());
        }

        [Theory]
        [InlineData(370f, 10f)]
        [InlineData(-370f, -10f)]
        [InlineData(100f, 80f)]
        public void ClampAngleWrapsOneTurnThenClamps(float angle, float expected)
        {
            // 370 and -370 lose a whole turn to become 10 and -10, while 100 is clamped to 80.
            Assert.Equal(expected, Utilities.ClampAngle(angle, -80f, 80f), 3);
        }
    }
}
