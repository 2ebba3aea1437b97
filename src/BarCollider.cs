/*
 * A grid bar that, when an object on layer 8 touches it, shows a lightning effect and deals 1
 * damage to each live, active square in its line. Direction chooses the axis: true rotates the bar
 * 90 degrees and matches squares by equal y, false matches by equal x. Raycast damage does nothing
 * to the bar itself, and nothing here checks HasUsed, so it fires on every contact.
 */
using DG.Tweening;
using UnityEngine;

public class BarCollider : PropBaseCollider
{
    public bool Direction;

    private GameObject effects_shandian;

    public override void Awake()
    {
        base.Awake();
        // Initialises itself with a one-round life, so the bar is shown and armed without outside
        // setup.
        InitProp(1);

        if (Direction)
        {
            transform.localRotation = Quaternion.Euler(0, 0, 90);
        }

        effects_shandian = transform.Find("effects_shandian").gameObject;

    }
   
    public override void InitProp(int roundTime)
    {
        base.InitProp(roundTime);
    }

    /// <summary>
    /// Empty override, so raycast damage leaves the bar unchanged.
    /// </summary>
    public override void OnRaycast(int atk)
    {
       
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        MineTrigger(other);
    }

    public override void MineTrigger(Collider2D other)
    {
        base.MineTrigger(other);
        // Layer 9 contacts have no effect; only layer 8 fires.
        if (other.gameObject.layer == 9)
        {

        }
        else if (other.gameObject.layer == 8)
        {
            CreateLaser();
            hiteOnSquare();
        }
    }

    /// <summary>
    /// Matching uses exact float equality of world positions, so bar and squares must share
    /// grid-aligned coordinates. With Direction true, a bar at y = 3 hits only squares at exactly y
    /// = 3.
    /// </summary>
    private void hiteOnSquare()
    {
        for (int i = 0; i < GameController._instance.mapRoot.BaseColliders.Count; i++)
        {
            if(GameController._instance.mapRoot.BaseColliders[i].colliderType == ColliderType.Square&&
                GameController._instance.mapRoot.BaseColliders[i].gameObject.activeSelf&&
                !GameController._instance.mapRoot.BaseColliders[i].isDestory)
            {
                if (Direction)
                {
                    if (transform.position.y == GameController._instance.mapRoot.BaseColliders[i].transform.position.y)
                    {
                        GameController._instance.mapRoot.BaseColliders[i].OnRaycast(1);
                    }
                }
                else
                {
                    if(transform.position.x == GameController._instance.mapRoot.BaseColliders[i].transform.position.x)
                        GameController._instance.mapRoot.BaseColliders[i].OnRaycast(1);
                }
            }
        }
    }

    void CreateLaser()
    {
        effects_shandian.SetActive(true);
    }

    public override void HideThisCollider()
    {
        base.HideThisCollider();
    }

    public override void ShowThisCollider()
    {
        base.ShowThisCollider();
    }
}
