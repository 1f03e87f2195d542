// Stand-in for the Unity engine: sound playback (state only; nothing is heard).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        bool m_Playing;
        float m_StartTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float pitch { get; set; } = 1f;

        public void Play() { m_Playing = clip != null; m_StartTime = Time.time; }
        public void Stop() { m_Playing = false; }
        public void PlayOneShot(AudioClip clip) { }

        // Playing until the clip's length has passed, or while it loops.
        public bool isPlaying { get { return m_Playing && (loop || Time.time - m_StartTime < clip.length); } }
    }
}
