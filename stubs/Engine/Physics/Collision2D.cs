// Stand-in for the Unity engine's 2D physics, handed on to Aether.Physics2D: Collision2D, ContactPoint2D, Bounds.
namespace UnityEngine
{
    // What OnCollisionEnter2D receives: collider is the other one, otherCollider this object's.
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }       // other's velocity minus this one's
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }                 // points towards the receiving collider
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }
        public override string ToString() => "Center: " + center + ", Extents: " + extents;
    }
}
