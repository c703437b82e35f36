// The host side of the rendering and media stand-ins: audio clips as the engine's importer makes them,
// animation events fired as an Animator does, and what the outline feature was given.
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
    public static partial class Host
    {
        /// <summary>An audio clip asset of that length in seconds.</summary>
        public static AudioClip AudioClip(string name, float seconds) => new AudioClip(name, seconds);

        /// <summary>Fires an animation event as the animator's clip reaches it: the function is sent to the
        /// animator's object with an AnimationEvent whose clip weighs weight in the blend.</summary>
        public static void SendAnimationEvent(Animator animator, string function, float weight)
        {
            var animationEvent = new AnimationEvent { animatorClipInfo = new AnimatorClipInfo(weight) };
            animator.gameObject.SendMessage(function, animationEvent, SendMessageOptions.DontRequireReceiver);
        }

    }
}
