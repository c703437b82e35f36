// Stand-in for UniTask's player-loop waits: the pending Delay/DelayFrame/WaitUntil conditions,
// checked on the frame thread in the Update phase; and awaiting the engine's AsyncOperation.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    internal static class FrameWaits
    {
        private static readonly List<(Func<bool> ready, TaskCompletionSource<bool> source)> pending = new List<(Func<bool>, TaskCompletionSource<bool>)>();

        static FrameWaits()
        {
            StandIn.Loop.Update += Check;
            StandIn.Loop.Reset += () =>
            {
                lock (pending) pending.Clear();
            };
        }

        internal static UniTask Add(Func<bool> ready)
        {
            var source = new TaskCompletionSource<bool>();
            lock (pending) pending.Add((ready, source));
            return new UniTask(source.Task);
        }

        /// <summary>Completes the waits whose condition holds; their continuations may add new waits.</summary>
        private static void Check()
        {
            (Func<bool> ready, TaskCompletionSource<bool> source)[] waits;
            lock (pending) waits = pending.ToArray();
            foreach (var wait in waits)
            {
                Exception failure = null;
                try
                {
                    if (!wait.ready()) continue;
                }
                catch (Exception exception)
                {
                    failure = exception;
                }
                lock (pending) pending.Remove(wait);
                if (failure != null) wait.source.TrySetException(failure);
                else wait.source.TrySetResult(true);
            }
        }
    }

    public static class UnityAsyncExtensions
    {
        /// <summary>Awaits the operation until the stand-in marks it done (scene loads, web requests).</summary>
        public static UniTask.Awaiter GetAwaiter(this AsyncOperation asyncOperation)
        {
            var source = new TaskCompletionSource<bool>();
            asyncOperation.completed += _ => source.TrySetResult(true);
            return new UniTask(source.Task).GetAwaiter();
        }
    }
}
