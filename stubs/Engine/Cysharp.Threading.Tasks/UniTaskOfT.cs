// Stand-in for Cysharp's UniTask<T> (the struct task with a result): a wrapper of a
// System.Threading.Tasks.Task<T>, awaited on the frame thread.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        private readonly Task<T> task;

        internal UniTask(Task<T> task)
        {
            this.task = task;
        }

        /// <summary>The default UniTask&lt;T&gt; is a completed one with the default value.</summary>
        internal Task<T> AsTask => task ?? Task.FromResult(default(T));

        public Awaiter GetAwaiter() => new Awaiter(AsTask);

        public UniTask ContinueWith(Action<T> continuation) => Then(this, continuation);

        public UniTask ContinueWith(Func<T, UniTask> continuation) => Then(this, continuation);

        private static async UniTask Then(UniTask<T> first, Action<T> continuation)
        {
            continuation(await first);
        }

        private static async UniTask Then(UniTask<T> first, Func<T, UniTask> continuation)
        {
            await continuation(await first);
        }

        /// <summary>Runs on without an awaiter; a failure goes to Debug.LogException.</summary>
        public void Forget() => UniTask.LogFailure(AsTask);

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly TaskAwaiter<T> awaiter;

            internal Awaiter(Task<T> task)
            {
                awaiter = task.GetAwaiter();
            }

            public bool IsCompleted => awaiter.IsCompleted;
            public T GetResult() => awaiter.GetResult();
            public void OnCompleted(Action continuation) => awaiter.OnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => awaiter.UnsafeOnCompleted(continuation);
        }
    }
}
