// Stand-in for UnityEngine.Renderer, SpriteRenderer, LineRenderer, TextMesh and ParticleSystem (state only; nothing is drawn or emitted).
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class LineRenderer : Renderer { }

    public sealed class TextMesh : Component { }

    public sealed class ParticleSystem : Component
    {
        public float time { get; private set; }

        // fast-forwards the system by t seconds and leaves it paused, as the engine does
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            time = restart ? t : time + t;
        }
    }
}
