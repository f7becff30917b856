// Stand-in for UnityEngine's AudioSource and AudioClip (part of the engine stand-in, see README): playback state and time, no sound.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] private float m_Length;

        // For the asset loader.
        internal AudioClip()
        {
        }

        public float length { get { return m_Length; } }
    }

    public class AudioSource : Behaviour
    {
        [System.NonSerialized] private float m_Time;

        public AudioSource()
        {
            playOnAwake = true;
        }

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; }
        [field: System.NonSerialized] public bool isPlaying { get; private set; }

        // Playback position in seconds within the clip.
        public float time
        {
            get { return m_Time; }
            set { m_Time = value; }
        }

        public void Play()
        {
            if (clip != null)
            {
                isPlaying = true;
            }
        }

        public void Stop()
        {
            isPlaying = false;
            m_Time = 0f;
        }

        private void Awake()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        // The position moves with time; a clip that is not looped stops at its end.
        private void Update()
        {
            if (!isPlaying || clip == null)
            {
                return;
            }
            m_Time += Time.deltaTime;
            if (m_Time >= clip.length)
            {
                if (loop && clip.length > 0f)
                {
                    m_Time %= clip.length;
                }
                else
                {
                    Stop();
                }
            }
        }
    }
}
