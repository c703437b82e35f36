using UnityEngine;

namespace Player
{
    /// <summary>
    /// Plays footstep and landing sounds at the player's position when animation events call its
    /// handlers.
    /// </summary>
    public class PlayerSounds : MonoBehaviour
    {
        [SerializeField] private AudioClip landingAudioClip;
        [SerializeField] private AudioClip[] footstepAudioClips;
        [SerializeField, Range(0, 1)] private float footstepAudioVolume = 0.5f;

        private void OnFootstep(AnimationEvent animationEvent)
        {
            // Weight above 0.5 means only the dominant clip in a blend triggers sounds, so two
            // blended walk clips do not both play steps.
            if (animationEvent.animatorClipInfo.weight > 0.5f)
            {
                // An empty clip list plays nothing instead of indexing an empty array.
                if (footstepAudioClips.Length > 0)
                {
                    // The integer Random.Range excludes the upper bound, so the index always falls
                    // inside the array.
                    var index = Random.Range(0, footstepAudioClips.Length);
                    AudioSource.PlayClipAtPoint(footstepAudioClips[index], transform.position, footstepAudioVolume);
                }
            }
        }

        private void OnLand(AnimationEvent animationEvent)
        {
            if (animationEvent.animatorClipInfo.weight > 0.5f)
            {
                // Landing reuses the footstep volume.
                AudioSource.PlayClipAtPoint(landingAudioClip, transform.position, footstepAudioVolume);
            }
        }
    }
}
