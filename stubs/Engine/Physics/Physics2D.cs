// Stand-in for the Unity engine's 2D physics, handed on to Aether.Physics2D: Physics2D queries and settings.
using System;
using nkast.Aether.Physics2D.Collision;
using nkast.Aether.Physics2D.Dynamics;
using AVec = nkast.Aether.Physics2D.Common.Vector2;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;

        static readonly int[] s_Ignore = new int[32];   // per layer: bit set for each ignored layer
        /// <summary>
        /// Gravity starts, and goes back, at zero in this stub, where Unity uses the project's 2D
        /// gravity setting, which defaults to (0, -9.81).
        /// </summary>
        internal static Vector2 s_Gravity;

        public static bool queriesStartInColliders { get; set; } = true;
        public static bool queriesHitTriggers { get; set; } = true;

        // Applies to pairs that meet after the call (as set up at scene start).
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { s_Ignore[layer1] |= 1 << layer2; s_Ignore[layer2] |= 1 << layer1; }
            else { s_Ignore[layer1] &= ~(1 << layer2); s_Ignore[layer2] &= ~(1 << layer1); }
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => (s_Ignore[layer1] & (1 << layer2)) != 0;

        // Closest hit along the ray, or a hit with collider == null.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var w = Phys.WorldOrNull;
            if (w == null || direction.sqrMagnitude < 1e-12f || distance < 0f) return default;
            Vector2 dir = direction.normalized;
            Phys.Sync();
            if (queriesStartInColliders)
            {
                var inside = FindAt(w, origin, layerMask);
                if (inside != null) return new RaycastHit2D { collider = inside, point = origin, normal = -dir };
            }
            float dist = Math.Min(distance, 1e5f);
            if (dist <= 0f) return default;
            AVec from = Phys.ToA(origin);
            Collider2D best = null;
            AVec point = default, normal = default;
            float fraction = 0f;
            w.RayCast((f, p, n, frac) =>
            {
                var c = Accept(f, layerMask);
                if (c == null || f.TestPoint(ref from)) return -1f;   // filtered, or the ray starts inside it
                best = c; point = p; normal = n; fraction = frac;
                return frac;
            }, from, Phys.ToA(origin + dir * dist));
            if (best == null) return default;
            return new RaycastHit2D
            {
                collider = best, point = Phys.FromA(point), normal = new Vector2(normal.X, normal.Y),
                distance = fraction * dist, fraction = fraction
            };
        }

        // The enabled collider containing the point with the lowest z, as the engine picks it.
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            var w = Phys.WorldOrNull;
            if (w == null) return null;
            Phys.Sync();
            return FindAt(w, point, layerMask);
        }

        static Collider2D FindAt(World w, Vector2 point, int layerMask)
        {
            AVec p = Phys.ToA(point);
            var box = new AABB(p, p);
            Collider2D found = null;
            w.QueryAABB(f =>
            {
                var c = Accept(f, layerMask);
                if (c != null && f.TestPoint(ref p) && (found == null || c.transform.position.z < found.transform.position.z))
                    found = c;
                return true;
            }, ref box);
            return found;
        }

        static Collider2D Accept(Fixture f, int layerMask)
        {
            if (!(f.Tag is Collider2D c) || (layerMask & (1 << c.gameObject.layer)) == 0) return null;
            return queriesHitTriggers || !c.isTrigger ? c : null;
        }

        internal static void ResetSettings()
        {
            queriesStartInColliders = true;
            queriesHitTriggers = true;
            s_Gravity = Vector2.zero;
            Array.Clear(s_Ignore, 0, s_Ignore.Length);
        }
    }

    /// <summary>
    /// Unlike Unity's RaycastHit2D, this stub has no implicit conversion to bool and no rigidbody
    /// or transform properties, so a hit is tested with collider != null.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
    }

    // The 3D hit type, only declared by a script's field.
    public struct RaycastHit { }
}
