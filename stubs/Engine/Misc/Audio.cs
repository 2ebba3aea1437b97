// Stand-in for UnityEngine.AudioSource: no sound; Play logs "[audio] <clip name>".
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool m_Playing;

        public AudioClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool isPlaying => m_Playing && isActiveAndEnabled;

        // plays (and logs) only when the source is enabled on an active object and has a clip
        public void Play()
        {
            if (!isActiveAndEnabled || clip == null) return;
            m_Playing = true;
            Debug.Log("[audio] " + clip.name);
        }

        public void Stop() { m_Playing = false; }
    }
}
