// Stand-in for the Unity engine's 2D physics, handed on to Aether.Physics2D: Collider2D, BoxCollider2D, CircleCollider2D.
using System;
using nkast.Aether.Physics2D.Collision.Shapes;
using AVec = nkast.Aether.Physics2D.Common.Vector2;
using PolygonTools = nkast.Aether.Physics2D.Common.PolygonTools;
using nkast.Aether.Physics2D.Dynamics;

namespace UnityEngine
{
    // A fixture on its Rigidbody2D's body, or else on a static body of its own.
    public abstract class Collider2D : Behaviour
    {
        bool m_IsTrigger;
        Vector2 m_Offset;
        [NonSerialized] Collider2D m_Owner;      // runtime state below belongs to m_Owner only (clones start afresh)
        [NonSerialized] Fixture m_Fixture;
        [NonSerialized] BodyLink m_Own;
        [NonSerialized] bool m_Want, m_Dead;
        [NonSerialized] int m_Index = -1;
        [NonSerialized] Vector2 m_Scale;

        public bool isTrigger
        {
            get => m_IsTrigger;
            set { m_IsTrigger = value; if (Mine().m_Fixture != null) m_Fixture.IsSensor = value; }
        }
        public Vector2 offset { get => m_Offset; set { m_Offset = value; Rebuild(); } }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                // Only a Rigidbody2D on the same GameObject is found, while Unity also attaches a
                // collider to the nearest Rigidbody2D among its parents.
                var rb = gameObject != null ? gameObject.GetComponent<Rigidbody2D>() : null;
                return rb != null && !rb.m_Dead ? rb : null;
            }
        }

        // World-space AABB, from the transform.
        public Bounds bounds => GetBounds();

        internal abstract Shape MakeShape(Vector2 scale);   // body-local, Aether units
        internal abstract Bounds GetBounds();

        Collider2D Mine()
        {
            if (m_Owner != this) { m_Owner = this; m_Fixture = null; m_Own = null; m_Want = m_Dead = false; m_Index = -1; }
            return this;
        }

        internal override void OnEngineEnabledChanged(bool activeAndEnabled)
        {
            base.OnEngineEnabledChanged(activeAndEnabled);
            Mine().m_Want = activeAndEnabled;
            Refresh();
        }

        internal override void OnEngineDestroyed()
        {
            base.OnEngineDestroyed();
            Mine().m_Dead = true;
            Drop();
            m_Own?.Remove();
            m_Own = null;
            SetListed(false);
        }

        // Puts the fixture where the current state says: on the rigidbody's body, on the own static
        // body (switched on or off with the collider), or nowhere.
        internal void Refresh()
        {
            if (Mine().m_Dead) return;
            var rb = attachedRigidbody;
            Body host = rb != null ? rb.Link(true).Body : (m_Want || m_Own != null ? (m_Own ??= new BodyLink(transform, BodyType.Static)).Body : null);
            if (m_Fixture != null && m_Fixture.Body != host) Drop();
            if (m_Own != null && (rb != null || !m_Want)) m_Own.SetLive(false);
            if (m_Want)
            {
                if (m_Fixture == null) Make(host);
                if (rb == null) m_Own.SetLive(true);
            }
            else if (rb != null) Drop();
            SetListed(m_Want);
        }

        void Make(Body host)
        {
            var s = transform.lossyScale;
            m_Scale = new Vector2(s.x, s.y);
            m_Fixture = host.CreateFixture(MakeShape(m_Scale));
            // Every fixture bounces fully and slides without friction, and no physics material is
            // read, unlike Unity, whose default 2D material has friction 0.4 and no bounciness.
            m_Fixture.Restitution = 1f;
            m_Fixture.Friction = 0f;
            m_Fixture.IsSensor = m_IsTrigger;
            m_Fixture.Tag = this;
        }

        void Drop()
        {
            var body = m_Fixture?.Body;
            if (body?.World != null) body.Remove(m_Fixture);
            m_Fixture = null;
        }

        // New shape after a size/offset/radius change or a new scale.
        protected void Rebuild()
        {
            var body = Mine().m_Fixture?.Body;
            if (body?.World == null) return;
            Drop();
            Make(body);
        }

        internal void CheckScale()
        {
            var s = transform.lossyScale;
            if (s.x != m_Scale.x || s.y != m_Scale.y) Rebuild();
        }

        void SetListed(bool on)
        {
            var list = Phys.Colliders;
            if (on == (m_Index >= 0)) return;
            if (on) { m_Index = list.Count; list.Add(this); return; }
            var last = list[list.Count - 1];
            list[m_Index] = last; last.m_Index = m_Index;
            list.RemoveAt(list.Count - 1);
            m_Index = -1;
        }

        internal static AVec Scaled(Vector2 v, Vector2 s) => Phys.ToA(new Vector2(v.x * s.x, v.y * s.y));
    }

    public sealed class BoxCollider2D : Collider2D
    {
        Vector2 m_Size = Vector2.one;
        public Vector2 size { get => m_Size; set { m_Size = value; Rebuild(); } }

        internal override Shape MakeShape(Vector2 s)
        {
            float hx = Math.Max(Math.Abs(m_Size.x * s.x) * 0.5f * Phys.K, 1e-3f);
            float hy = Math.Max(Math.Abs(m_Size.y * s.y) * 0.5f * Phys.K, 1e-3f);
            return new PolygonShape(PolygonTools.CreateRectangle(hx, hy, Scaled(offset, s), 0f), 1f);
        }

        internal override Bounds GetBounds()
        {
            var t = transform;
            Vector2 o = offset, h = m_Size * 0.5f;
            Vector3 min = t.TransformPoint(new Vector3(o.x - h.x, o.y - h.y, 0f)), max = min;
            for (int i = 1; i < 4; i++)
            {
                var p = t.TransformPoint(new Vector3(o.x + ((i & 1) != 0 ? h.x : -h.x), o.y + ((i & 2) != 0 ? h.y : -h.y), 0f));
                min = Vector3.Min(min, p); max = Vector3.Max(max, p);
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        float m_Radius = 0.5f;
        public float radius { get => m_Radius; set { m_Radius = value; Rebuild(); } }

        static float Largest(Vector2 s) => Math.Max(Math.Abs(s.x), Math.Abs(s.y));

        internal override Shape MakeShape(Vector2 s) =>
            new CircleShape(Math.Max(m_Radius * Largest(s) * Phys.K, 1e-3f), 1f) { Position = Scaled(offset, s) };

        internal override Bounds GetBounds()
        {
            var t = transform;
            float d = 2f * m_Radius * Largest(t.lossyScale);
            return new Bounds(t.TransformPoint(offset), new Vector3(d, d, 0f));
        }
    }
}
