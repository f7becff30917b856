// Stand-in for UnityEngine's ParticleSystem (part of the engine stand-in, see README): play state only, no particles.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [field: System.NonSerialized] public bool isPlaying { get; private set; }
        [field: System.NonSerialized] public bool isPaused { get; private set; }

        public void Play()
        {
            isPlaying = true;
            isPaused = false;
        }

        public void Pause()
        {
            isPlaying = false;
            isPaused = true;
        }

        public void Stop()
        {
            isPlaying = false;
            isPaused = false;
        }

        public void Clear()
        {
        }
    }
}
