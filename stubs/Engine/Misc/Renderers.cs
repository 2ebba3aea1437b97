// Stand-in for UnityEngine.Renderer, SpriteRenderer, LineRenderer, TextMesh and ParticleSystem (state only; nothing is drawn or emitted).
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get => m_Positions.Length;
            set => System.Array.Resize(ref m_Positions, value);
        }
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public sealed class ParticleSystem : Component
    {
        bool m_Playing;

        public bool isPlaying => m_Playing;
        public float time { get; private set; }

        public void Play(bool withChildren = true) { m_Playing = true; }
        public void Stop(bool withChildren = true) { m_Playing = false; }

        // fast-forwards the system by t seconds and leaves it paused, as the engine does
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            time = restart ? t : time + t;
            m_Playing = false;
        }
    }
}
