// Stand-in for Cysharp's UniTask (the struct task without a result): a wrapper of a
// System.Threading.Tasks.Task, awaited on the frame thread, with the frame-driven waits.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public enum UniTaskStatus
    {
        Pending,
        Succeeded,
        Faulted,
        Canceled
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        private readonly Task task;

        internal UniTask(Task task)
        {
            this.task = task;
        }

        /// <summary>The default UniTask is a completed one.</summary>
        internal Task AsTask => task ?? Task.CompletedTask;

        public static UniTask CompletedTask => default;

        public UniTaskStatus Status => StatusOf(AsTask);

        public Awaiter GetAwaiter() => new Awaiter(AsTask);

        /// <summary>Completes once Time.time has advanced by the given game time.</summary>
        public static UniTask Delay(int millisecondsDelay)
        {
            float due = Time.time + millisecondsDelay / 1000f;
            return FrameWaits.Add(() => Time.time >= due);
        }

        public static UniTask NextFrame() => DelayFrame(1);

        /// <summary>Completes in the Update phase of the frame that is the given count of frames later.</summary>
        public static UniTask DelayFrame(int delayFrameCount)
        {
            int frame = Time.frameCount + delayFrameCount;
            return FrameWaits.Add(() => Time.frameCount >= frame);
        }

        /// <summary>Checks the predicate once per frame, in the Update phase.</summary>
        public static UniTask WaitUntil(Func<bool> predicate) => FrameWaits.Add(predicate);

        public static Action Action(Func<UniTaskVoid> asyncAction) => () => asyncAction().Forget();

        public static UnityEngine.Events.UnityAction UnityAction(Func<UniTaskVoid> asyncAction) => () => asyncAction().Forget();

        public UniTask ContinueWith(Func<UniTask> continuation) => Then(this, continuation);

        private static async UniTask Then(UniTask first, Func<UniTask> continuation)
        {
            await first;
            await continuation();
        }

        /// <summary>Runs on without an awaiter; a failure goes to Debug.LogException.</summary>
        public void Forget() => LogFailure(AsTask);

        internal static void LogFailure(Task task)
        {
            task.ContinueWith(t => Debug.LogException(t.Exception.InnerException), CancellationToken.None,
                TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        internal static UniTaskStatus StatusOf(Task task)
        {
            switch (task.Status)
            {
                case TaskStatus.RanToCompletion: return UniTaskStatus.Succeeded;
                case TaskStatus.Faulted: return UniTaskStatus.Faulted;
                case TaskStatus.Canceled: return UniTaskStatus.Canceled;
                default: return UniTaskStatus.Pending;
            }
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly TaskAwaiter awaiter;

            internal Awaiter(Task task)
            {
                awaiter = task.GetAwaiter();
            }

            public bool IsCompleted => awaiter.IsCompleted;
            public void GetResult() => awaiter.GetResult();
            public void OnCompleted(Action continuation) => awaiter.OnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => awaiter.UnsafeOnCompleted(continuation);
        }
    }
}
