// Stand-in for the Unity engine's 2D physics, handed on to Aether.Physics2D: Rigidbody2D.
using nkast.Aether.Physics2D.Dynamics;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public sealed class Rigidbody2D : Component
    {
        RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        Vector2 m_Velocity;
        bool m_Simulated = true;
        [System.NonSerialized] BodyLink m_Link;           // checked against m_LinkOwner: clones get their own
        [System.NonSerialized] Rigidbody2D m_LinkOwner;
        [System.NonSerialized] bool m_Want;
        [System.NonSerialized] internal bool m_Dead;

        public RigidbodyType2D bodyType
        {
            get => m_BodyType;
            set
            {
                m_BodyType = value;
                var link = Link(false);
                if (link == null) return;
                var v = link.Body.LinearVelocity;      // kept across the switch (zero out of Static)
                link.Body.BodyType = AetherType(value);
                if (value != RigidbodyType2D.Static) link.Body.LinearVelocity = v;
            }
        }
        public bool isKinematic
        {
            get => m_BodyType == RigidbodyType2D.Kinematic;
            set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
        }

        public Vector2 velocity
        {
            get
            {
                var link = Link(false);
                return link != null ? Phys.FromA(link.Body.LinearVelocity) : m_Velocity;
            }
            set
            {
                m_Velocity = value;
                var link = Link(false);
                if (link != null) link.Body.LinearVelocity = Phys.ToA(value);
            }
        }

        public Vector2 position
        {
            get { var link = Link(false); return link != null && link.Live ? Phys.FromA(link.Body.Position) : (Vector2)transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); Link(false)?.Push(true); }
        }

        // The body, created on first use (only for objects that run).
        internal BodyLink Link(bool create)
        {
            if (m_LinkOwner != this) { m_Link = null; m_LinkOwner = this; }
            if (m_Link == null && create && !m_Dead)
            {
                m_Link = new BodyLink(transform, AetherType(m_BodyType));
                m_Link.Body.LinearVelocity = Phys.ToA(m_Velocity);
            }
            return m_Link;
        }

        static BodyType AetherType(RigidbodyType2D t) =>
            t == RigidbodyType2D.Dynamic ? BodyType.Dynamic : t == RigidbodyType2D.Kinematic ? BodyType.Kinematic : BodyType.Static;

        // In the world while the object is active and simulated; an idle body keeps its velocity.
        void Apply() => Link(false)?.SetLive(m_Want && m_Simulated && !m_Dead);

        internal override void OnEngineEnabledChanged(bool activeAndEnabled)
        {
            base.OnEngineEnabledChanged(activeAndEnabled);
            m_Want = activeAndEnabled;
            bool fresh = Link(false) == null && activeAndEnabled;
            Link(activeAndEnabled);
            Apply();
            if (fresh) RefreshColliders();   // colliders added before this body move onto it
        }

        internal override void OnEngineDestroyed()
        {
            base.OnEngineDestroyed();
            m_Dead = true;
            var link = Link(false);
            if (link == null) return;
            link.SetLive(false);
            RefreshColliders();             // they go back to static bodies of their own
            link.Remove();
            m_Link = null;
        }

        void RefreshColliders()
        {
            foreach (var c in GetComponents<Collider2D>()) c.Refresh();
        }
    }
}
