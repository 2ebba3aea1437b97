/*
 * Wall that marks itself as ColliderType.Wall and ignores raycast damage.
 */
using UnityEngine;

public class WallCollider : BaseCollider
{
    private void Awake()
    {
        colliderType = ColliderType.Wall;
    }

    public override void OnRaycast(int atk)
    {
       
    }
}
