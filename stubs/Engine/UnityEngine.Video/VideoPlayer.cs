// Stand-in for UnityEngine.Video.VideoPlayer: plays nothing; keeps its url, looping and playing state (played on enable when playOnAwake and a url are set, stopped on disable).

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        [SerializeField] private string videoUrl;
        [SerializeField] private bool playOnEnable = true;
        [SerializeField] private bool looping;
        private bool playing;

        public string url
        {
            get => videoUrl;
            set => videoUrl = value;
        }

        public bool playOnAwake
        {
            get => playOnEnable;
            set => playOnEnable = value;
        }

        public bool isLooping
        {
            get => looping;
            set => looping = value;
        }

        public bool isPlaying => playing;

        public void Play() => playing = true;

        public void Stop() => playing = false;

        internal override void OnStandInEnable()
        {
            if (playOnEnable && !string.IsNullOrEmpty(videoUrl)) Play();
        }

        internal override void OnStandInDisable() => Stop();
    }
}
