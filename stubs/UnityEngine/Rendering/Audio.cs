// Stand-in for the Unity engine's AudioClip and AudioSource (UnityEngine): no sound; a source "plays" its clip on
// the engine clock (Time.time) until the clip's length has passed (for ever when looping) or Stop is called.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        AudioClip() { }

        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        bool m_Playing;
        float m_StartTime;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float volume { get; set; } = 1f;

        float Elapsed => Time.time - m_StartTime;
        float Length => clip == null ? 0f : clip.length;

        public bool isPlaying => m_Playing && clip != null && (loop || Elapsed < Length);

        public float time
        {
            get
            {
                if (!isPlaying) return 0f;
                return loop && Length > 0f ? Elapsed % Length : Elapsed;
            }
            set => m_StartTime = Time.time - value;
        }

        public void Play()
        {
            m_Playing = true;
            m_StartTime = Time.time;
        }

        public void Stop() => m_Playing = false;
    }
}
