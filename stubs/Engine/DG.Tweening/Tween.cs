// Stand-in for DOTween's tweens: a tween ends at its target at once. It sets the end value when it
// is made, and once more in the next frame's Update phase, where it ends (as a tween that ran that
// long would), unless it was killed or its target destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        OutBounce,
        OutBack,
        InBack
    }

    public abstract class Tween
    {
        private static readonly List<Tween> running = new List<Tween>();

        internal readonly Component target;
        internal Ease ease;

        static Tween()
        {
            StandIn.Loop.Update += EndRunning;
            StandIn.Loop.Reset += running.Clear;
        }

        protected Tween(Component target)
        {
            this.target = target;
            running.Add(this);
        }

        protected abstract void ApplyEnd();

        internal static void Kill(Component target) => running.RemoveAll(tween => tween.target == target);

        private static void EndRunning()
        {
            var ending = running.ToArray();
            running.Clear();
            foreach (var tween in ending)
            {
                if (tween.target != null) tween.ApplyEnd();
            }
        }
    }

    public sealed class Tweener<T> : Tween
    {
        private readonly Action<T> setter;
        private readonly T endValue;

        internal Tweener(Component target, Action<T> setter, T endValue) : base(target)
        {
            this.setter = setter;
            this.endValue = endValue;
            setter(endValue);
        }

        /// <summary>Starts from the given value; the tween passes to its end value at once.</summary>
        public Tweener<T> From(T fromValue)
        {
            setter(fromValue);
            setter(endValue);
            return this;
        }

        protected override void ApplyEnd() => setter(endValue);
    }
}
