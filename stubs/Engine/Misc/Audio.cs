// Stand-in for UnityEngine.AudioSource: no sound; Play logs "[audio] <clip name>".
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;

        // plays (and logs) only when the source is enabled on an active object and has a clip
        public void Play()
        {
            if (!isActiveAndEnabled || clip == null) return;
            Debug.Log("[audio] " + clip.name);
        }
    }
}
