// Stand-in for UnityEngine.Video (part of the engine stand-in, see README): playback state and time, no decoding.
namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        [SerializeField] private double m_Length;

        // For the asset loader.
        internal VideoClip()
        {
        }

        public double length { get { return m_Length; } }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        private VideoClip m_Clip;
        private string m_Url;
        [System.NonSerialized] private bool m_Preparing;

        public VideoPlayer()
        {
            playOnAwake = true;
        }

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;

        // A new source stops playback and must be prepared again.
        public VideoClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; Stop(); }
        }

        public string url
        {
            get { return m_Url; }
            set { m_Url = value; Stop(); }
        }

        public RenderTexture targetTexture { get; set; }
        public bool playOnAwake { get; set; }
        public bool isLooping { get; set; }
        [field: System.NonSerialized] public bool isPlaying { get; private set; }
        [field: System.NonSerialized] public bool isPrepared { get; private set; }
        [field: System.NonSerialized] public double time { get; set; }

        // Preparation finishes on the next frame. Without a clip or url there is nothing to prepare.
        public void Prepare()
        {
            if (!isPrepared && (clip != null || !string.IsNullOrEmpty(url)))
            {
                m_Preparing = true;
            }
        }

        public void Play()
        {
            Prepare();
            isPlaying = m_Preparing || isPrepared;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
            isPrepared = false;
            m_Preparing = false;
            time = 0.0;
        }

        private void OnEnable()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        // A clip's time moves while playing; at its end loopPointReached is raised and it loops or stops.
        private void Update()
        {
            if (m_Preparing)
            {
                m_Preparing = false;
                isPrepared = true;
                if (prepareCompleted != null)
                {
                    prepareCompleted(this);
                }
                return;
            }
            if (!isPlaying || !isPrepared)
            {
                return;
            }
            time += Time.deltaTime;
            if (clip != null && clip.length > 0.0 && time >= clip.length)
            {
                if (loopPointReached != null)
                {
                    loopPointReached(this);
                }
                if (isLooping)
                {
                    time %= clip.length;
                }
                else
                {
                    isPlaying = false;
                    time = 0.0;
                }
            }
        }
    }
}
