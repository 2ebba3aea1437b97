/*
 * Gives an entering ball a double buff unless it already has one, then flashes this prop's sprite
 * to the double sprite. A callback scheduled on the game's logic scheduler switches it back to the
 * sprite cached in Start.
 */
using UnityEngine;

public class DoubleBallCollider : PropBaseCollider
{

    public Sprite doubleSpriteChange;
    private Sprite resetSprite;
    public override void Awake()
    {
        base.Awake();
        InitProp(1);


    }

    private void Start()
    {
        // This is the sprite shown before any flash, used as the restore target.
        resetSprite = mSprite.sprite;
    }


    public override void InitProp(int roundTime)
    {
        base.InitProp(roundTime);
    }




    private void OnTriggerEnter2D(Collider2D other)
    {
        MineTrigger(other);
    }
    public override void MineTrigger(Collider2D other)
    {
        base.MineTrigger(other);
        var ball = other.GetComponent<RigdiBall>();
        // An already-buffed ball gets no second buff and causes no sprite flash.
        if (ball.IsHasDoubleBuff)
            return;
        ball.DoubleBuff();
        mSprite.sprite = doubleSpriteChange;
        // The restore runs after a 0.01 delay on the shared scheduler.
        GameController._instance.mLogicScheduler.Schedule(()=>
        {
            mSprite.sprite = resetSprite;
        },0.01f);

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
