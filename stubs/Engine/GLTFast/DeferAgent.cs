// Stand-in for glTFast's defer agents: decide when an import hands the rest of its work to the next
// frame. TimeBudgetPerFrameDeferAgent does so once its share of the frame time is spent.
using System.Collections.Generic;
using System.Threading.Tasks;
using StandIn;
using UnityEngine;

namespace GLTFast
{
    public interface IDeferAgent
    {
        bool ShouldDefer();

        /// <summary>Completes at once, or at the next frame when the work should be deferred.</summary>
        Task BreakPoint();
    }

    public class TimeBudgetPerFrameDeferAgent : MonoBehaviour, IDeferAgent
    {
        /// <summary>The share of the frame's time step that imports may spend in one frame.</summary>
        [SerializeField] private float frameBudget = 0.5f;
        private int frame = -1;
        private double frameStart;

        public void SetFrameBudget(float newFrameBudget) => frameBudget = newFrameBudget;

        /// <summary>Real time counts from the first import work in the current frame.</summary>
        public bool ShouldDefer()
        {
            double now = Host.RealTime.Elapsed.TotalSeconds;
            if (frame != Time.frameCount)
            {
                frame = Time.frameCount;
                frameStart = now;
            }
            return now - frameStart > frameBudget * Time.unscaledDeltaTime;
        }

        public Task BreakPoint() => ShouldDefer() ? DeferredFrames.Wait() : Task.CompletedTask;
    }

    /// <summary>Tasks that complete in the Update phase of the next frame.</summary>
    internal static class DeferredFrames
    {
        private static readonly List<TaskCompletionSource<bool>> waiting = new List<TaskCompletionSource<bool>>();

        static DeferredFrames()
        {
            Loop.Update += () =>
            {
                TaskCompletionSource<bool>[] due;
                lock (waiting)
                {
                    due = waiting.ToArray();
                    waiting.Clear();
                }
                foreach (TaskCompletionSource<bool> source in due) source.TrySetResult(true);
            };
            Loop.Reset += () =>
            {
                lock (waiting) waiting.Clear();
            };
        }

        internal static Task Wait()
        {
            var source = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (waiting) waiting.Add(source);
            return source.Task;
        }
    }
}
