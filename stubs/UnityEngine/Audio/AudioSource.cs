// Stand-in for UnityEngine.AudioSource and AudioClip: they keep the clip, volume and flags set,
// make no sound; a clip plays from Play until its length has passed on Time.time, unless it loops.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        bool m_Playing;
        bool m_Paused;
        float m_StartTime;
        float m_Offset;

        public AudioSource()
        {
            volume = 1f;
            playOnAwake = true;
        }

        public AudioClip clip { get; set; }
        public float volume { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; }

        float Elapsed { get { return m_Offset + (m_Paused ? 0f : Time.time - m_StartTime); } }

        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused || clip == null) return false;
                return loop || Elapsed < clip.length;
            }
        }

        public float time
        {
            get
            {
                if (!m_Playing || clip == null) return m_Offset;
                float t = Elapsed;
                if (loop && clip.length > 0f) return Mathf.Repeat(t, clip.length);
                return Mathf.Min(t, clip.length);
            }
            set
            {
                m_Offset = value;
                m_StartTime = Time.time;
            }
        }

        // Starts over when playing; goes on when paused; from the time set while stopped otherwise.
        public void Play()
        {
            if (m_Playing && !m_Paused) m_Offset = 0f;
            m_Playing = clip != null;
            m_Paused = false;
            m_StartTime = Time.time;
        }

        // Plays from the start once delay seconds have passed; counts as playing while it waits.
        public void PlayDelayed(float delay)
        {
            Play();
            m_Offset = -delay;
        }

        public void Pause()
        {
            if (!m_Playing || m_Paused) return;
            m_Offset = Elapsed;
            m_Paused = true;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Offset = 0f;
        }

        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }
}
