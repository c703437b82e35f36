// Stand-in for UnityEngine's Animator, AnimationEvent, AudioSource, AudioClip and ParticleSystem: no animation, sound or particles; each keeps the state its callers set (parameters, playing, clip, volume).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();

        /// <summary>The parameter id of a name: the CRC-32 of its UTF-8 bytes.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte value in Encoding.UTF8.GetBytes(name))
            {
                crc ^= value;
                for (int bit = 0; bit < 8; bit++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        public void SetFloat(int id, float value) => floats[id] = value;

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);

        public float GetFloat(int id) => floats.TryGetValue(id, out float value) ? value : 0f;

        public float GetFloat(string name) => GetFloat(StringToHash(name));

        public void SetBool(int id, bool value) => bools[id] = value;

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);

        /// <summary>A bool parameter, or whether a trigger is set (nothing consumes triggers here).</summary>
        public bool GetBool(int id) => bools.TryGetValue(id, out bool value) && value;

        public bool GetBool(string name) => GetBool(StringToHash(name));

        public void SetTrigger(string name) => SetBool(name, true);
    }

    public struct AnimatorClipInfo
    {
        internal AnimatorClipInfo(float weight)
        {
            this.weight = weight;
        }

        public float weight { get; }
    }

    /// <summary>Given to an animation event's receiver; the host fills it (Host.SendAnimationEvent).</summary>
    public sealed class AnimationEvent
    {
        public AnimatorClipInfo animatorClipInfo { get; internal set; }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        /// <summary>Seconds.</summary>
        public float length { get; }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip audioClip;
        [SerializeField] private float audioVolume = 1f;
        private bool playing;
        private float startTime;

        public AudioClip clip
        {
            get => audioClip;
            set => audioClip = value;
        }

        public float volume
        {
            get => audioVolume;
            set => audioVolume = Mathf.Clamp01(value);
        }

        /// <summary>From Play until Stop or the end of the clip.</summary>
        public bool isPlaying => playing && audioClip != null && Time.unscaledTime < startTime + audioClip.length;

        public void Play()
        {
            playing = audioClip != null;
            startTime = Time.unscaledTime;
        }

        public void Stop() => playing = false;

        internal override void OnStandInDisable() => Stop();

        /// <summary>Plays the clip on a new "One shot audio" object at the position, destroyed when the clip ends.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            var gameObject = new GameObject("One shot audio");
            gameObject.transform.position = position;
            var source = gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Destroy(gameObject, clip != null ? clip.length : 0f);
        }
    }

    public sealed class ParticleSystem : Component
    {
        private bool playing;

        public bool isPlaying => playing;

        public void Play() => playing = true;

        public void Stop() => playing = false;
    }
}
