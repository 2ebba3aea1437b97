// Stand-in for the Unity engine's 2D physics, handed on to Aether.Physics2D: the shared world, stepping, contact messages.
using System;
using System.Collections.Generic;
using nkast.Aether.Physics2D;
using nkast.Aether.Physics2D.Collision;
using nkast.Aether.Physics2D.Dynamics;
using nkast.Aether.Physics2D.Dynamics.Contacts;
using AVec = nkast.Aether.Physics2D.Common.Vector2;
using AWorld = nkast.Aether.Physics2D.Dynamics.World;

namespace UnityEngine
{
    internal static partial class EngineHooks
    {
        static partial void PhysicsStep(float dt) { Phys.Step(dt); }
        static partial void PhysicsReset() { Phys.Reset(); }
    }

    internal static class Phys
    {
        // Aether units per world unit. Aether 2.2 fixes its restitution threshold (1/s) and the largest
        // move per step (2) as constants; at this scale they are 0.125 u/s and 12.5 u/s at dt 0.02.
        internal const float K = 8f;
        static AWorld s_World;
        internal static readonly List<BodyLink> Links = new List<BodyLink>();        // enabled bodies
        internal static readonly List<Collider2D> Colliders = new List<Collider2D>(); // colliders in the world
        static readonly List<Begun> s_Begun = new List<Begun>();

        struct Begun { public Collider2D A, B; public bool Trigger; public int Count; public AVec N, P0, P1, V; }

        internal static AVec ToA(Vector2 v) => new AVec(v.x * K, v.y * K);
        internal static Vector2 FromA(AVec v) => new Vector2(v.X / K, v.Y / K);

        internal static AWorld World
        {
            get
            {
                if (s_World != null) return s_World;
                // Bodies never sleep here, while in Unity a Rigidbody2D can sleep once it comes to
                // rest.
                Settings.AllowSleep = false;
                Settings.ContinuousPhysics = true;
                s_World = new AWorld(new BroadPhase());
                s_World.Gravity = ToA(Physics2D.s_Gravity);
                s_World.ContactManager.ContactFilter = Filter;
                s_World.ContactManager.BeginContact = OnBegin;
                return s_World;
            }
        }
        internal static AWorld WorldOrNull => s_World;

        internal static void Reset()
        {
            s_World = null;
            Links.Clear(); Colliders.Clear(); s_Begun.Clear();
            Physics2D.ResetSettings();
        }

        // Pushes moved transforms into the bodies and rebuilds shapes whose scale changed.
        internal static void Sync()
        {
            for (int i = 0; i < Colliders.Count; i++) Colliders[i].CheckScale();
            for (int i = 0; i < Links.Count; i++) Links[i].Push(false);
        }

        internal static void Step(float dt)
        {
            if (s_World == null) return;
            Sync();
            s_World.Step(dt);
            for (int i = 0; i < Links.Count; i++) Links[i].Pull();
            Deliver();
        }

        // Unity's layer matrix (at least one dynamic body is Aether's own rule).
        static bool Filter(Fixture fa, Fixture fb)
        {
            if (!(fa.Tag is Collider2D a) || !(fb.Tag is Collider2D b)) return true;
            return !Physics2D.GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer);
        }

        // Recorded during the step; delivered after it.
        static bool OnBegin(Contact c)
        {
            if (!(c.FixtureA.Tag is Collider2D a) || !(c.FixtureB.Tag is Collider2D b)) return true;
            var e = new Begun { A = a, B = b, Trigger = c.FixtureA.IsSensor || c.FixtureB.IsSensor };
            if (!e.Trigger)
            {
                c.GetWorldManifold(out e.N, out var pts);
                e.Count = Math.Max(1, c.Manifold.PointCount);
                e.P0 = pts[0]; e.P1 = pts[1];
                e.V = c.FixtureB.Body.LinearVelocity - c.FixtureA.Body.LinearVelocity;
            }
            s_Begun.Add(e);
            return true;
        }

        /// <summary>
        /// Only enter messages are sent, after the whole step. Unlike Unity, no OnCollisionStay2D,
        /// OnCollisionExit2D, OnTriggerStay2D or OnTriggerExit2D message ever arrives.
        /// </summary>
        static void Deliver()
        {
            if (s_Begun.Count == 0) return;
            var list = s_Begun.ToArray();
            s_Begun.Clear();
            foreach (var e in list)
            {
                if (e.Trigger)
                {
                    Send(e.A, "OnTriggerEnter2D", e.B);
                    Send(e.B, "OnTriggerEnter2D", e.A);
                }
                else
                {
                    Send(e.A, "OnCollisionEnter2D", MakeCollision(e, e.A, e.B, -1f));
                    Send(e.B, "OnCollisionEnter2D", MakeCollision(e, e.B, e.A, 1f));
                }
            }
        }

        // Aether's normal points from A to B; each side gets it pointing towards itself.
        static Collision2D MakeCollision(Begun e, Collider2D self, Collider2D other, float sign)
        {
            var n = new Vector2(e.N.X * sign, e.N.Y * sign);
            var pts = new ContactPoint2D[e.Count];
            for (int i = 0; i < pts.Length; i++)
                pts[i] = new ContactPoint2D { point = FromA(i == 0 ? e.P0 : e.P1), normal = n, collider = other, otherCollider = self };
            var v = FromA(e.V);
            return new Collision2D { collider = other, otherCollider = self, contacts = pts, relativeVelocity = sign > 0 ? -v : v };
        }

        static void Send(Collider2D self, string message, object arg)
        {
            if (self == null || !self.gameObject.activeInHierarchy) return;
            try { self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver); }
            catch (Exception ex) { Debug.LogException(ex); }
        }

        // Rotation about z, in radians (direction of the rotated x axis).
        internal static float Angle(Quaternion q) =>
            (float)Math.Atan2(2f * (q.x * q.y + q.w * q.z), 1f - 2f * (q.y * q.y + q.z * q.z));
    }

    // An Aether body tied to the transform it follows (a Rigidbody2D's, or a lone collider's static one).
    internal sealed class BodyLink
    {
        internal readonly Body Body;
        internal readonly Transform Tr;
        internal bool Live;
        int m_Index = -1;
        Vector3 m_Pos;
        Quaternion m_Rot;
        AVec m_BodyPos;

        internal BodyLink(Transform tr, BodyType type)
        {
            Tr = tr;
            Body = Phys.World.CreateBody(AVec.Zero, 0f, type);
            Body.Enabled = false;
            // Rotation is locked for every body. In Unity, a Rigidbody2D turns under contacts
            // unless its rotation is frozen. Pull also writes only the position, so physics never
            // rotates a transform here.
            Body.FixedRotation = true;
            // Every body is stepped as a bullet, with continuous collision detection. Unity's
            // Rigidbody2D defaults to discrete detection.
            Body.IsBullet = true;
            Body.SleepingAllowed = false;
        }

        internal void SetLive(bool on)
        {
            if (on == Live || Body.World == null) return;
            Live = on;
            var list = Phys.Links;
            if (on)
            {
                Push(true);
                Body.Enabled = true;
                m_Index = list.Count;
                list.Add(this);
            }
            else
            {
                Body.Enabled = false;
                var last = list[list.Count - 1];
                list[m_Index] = last; last.m_Index = m_Index;
                list.RemoveAt(list.Count - 1);
                m_Index = -1;
            }
        }

        // Teleports the body to its transform when a script moved or turned it (velocity kept).
        internal void Push(bool force)
        {
            Vector3 p = Tr.position;
            Quaternion q = Tr.rotation;
            if (!force && p.x == m_Pos.x && p.y == m_Pos.y && q.z == m_Rot.z && q.w == m_Rot.w && q.x == m_Rot.x && q.y == m_Rot.y) return;
            m_Pos = p; m_Rot = q;
            Body.SetTransform(Phys.ToA(p), Phys.Angle(q));
            m_BodyPos = Body.Position;
        }

        // Writes a moving body's position back to its transform (never the rotation).
        internal void Pull()
        {
            if (Body.BodyType == BodyType.Static) return;
            AVec b = Body.Position;
            if (b == m_BodyPos) return;
            m_BodyPos = b;
            Vector2 p = Phys.FromA(b);
            Tr.position = new Vector3(p.x, p.y, Tr.position.z);
            m_Pos = Tr.position;
        }

        internal void Remove()
        {
            SetLive(false);
            Body.World?.Remove(Body);
        }
    }

    // Aether's dynamic tree, but only proxies of moving (non-static) bodies look for pairs:
    // static bodies never pair with each other, and the game parks thousands of blocks on one spot.
    internal sealed class BroadPhase : IBroadPhase
    {
        readonly DynamicTree<FixtureProxy> m_Tree = new DynamicTree<FixtureProxy>();
        readonly List<int> m_Moved = new List<int>();
        readonly List<long> m_Pairs = new List<long>();
        readonly BroadPhaseQueryCallback m_OnQuery;
        int m_QueryId, m_Count;

        public BroadPhase() { m_OnQuery = OnQuery; }
        public int ProxyCount => m_Count;
        public int AddProxy(ref AABB aabb) { int id = m_Tree.AddProxy(ref aabb); m_Count++; m_Moved.Add(id); return id; }
        public void RemoveProxy(int id)
        {
            for (int i = 0; i < m_Moved.Count; i++) if (m_Moved[i] == id) m_Moved[i] = -1;
            m_Tree.RemoveProxy(id);
            m_Count--;
        }
        public void MoveProxy(int id, ref AABB aabb, AVec d) { if (m_Tree.MoveProxy(id, ref aabb, d)) m_Moved.Add(id); }
        public void TouchProxy(int id) => m_Moved.Add(id);
        public void SetProxy(int id, ref FixtureProxy proxy) => m_Tree.SetUserData(id, proxy);
        public FixtureProxy GetProxy(int id) => m_Tree.GetUserData(id);
        public void GetFatAABB(int id, out AABB aabb) => m_Tree.GetFatAABB(id, out aabb);
        public bool TestOverlap(int a, int b) => m_Tree.TestFatAABBOverlap(a, b);
        public void Query(BroadPhaseQueryCallback callback, ref AABB aabb) => m_Tree.Query(callback, ref aabb);
        public void RayCast(BroadPhaseRayCastCallback callback, ref RayCastInput input) => m_Tree.RayCast(callback, ref input);
        public void ShiftOrigin(AVec o) => m_Tree.ShiftOrigin(o);

        public void UpdatePairs(BroadphaseDelegate callback)
        {
            m_Pairs.Clear();
            foreach (int id in m_Moved)
            {
                if (id < 0 || m_Tree.GetUserData(id).Fixture.Body.BodyType == BodyType.Static) continue;
                m_QueryId = id;
                m_Tree.GetFatAABB(id, out AABB fat);
                m_Tree.Query(m_OnQuery, ref fat);
            }
            m_Moved.Clear();
            m_Pairs.Sort();
            long last = -1;
            foreach (long p in m_Pairs)
                if (p != last) { last = p; callback((int)(p >> 32), (int)(p & 0xffffffff)); }
        }

        bool OnQuery(int id)
        {
            if (id == m_QueryId) return true;
            int a = Math.Min(id, m_QueryId), b = Math.Max(id, m_QueryId);
            m_Pairs.Add(((long)a << 32) | (uint)b);
            return true;
        }
    }
}
