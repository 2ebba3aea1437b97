/*
 * A square that takes ordinary damage only while open. SetClose toggles isClosed and CloseAction
 * plays the matching animation. totalClosed keeps the starting state for ResetChunk, and the
 * lSprite overlay hides whenever the square is destroyed or hidden.
 */
using UnityEngine;

public class SwitchChunkCollider : ChunkCollider
{
    //if is close be true;else not;
    public bool isClosed;
    private bool totalClosed;
    Animator animator;
    private SpriteRenderer lSprite;
    public override void Awake()
    {
        squareType = ColliderSquareType.Switch;
        base.Awake();
        lSprite = mSprite.transform.Find("lSprite").GetComponent<SpriteRenderer>();
        animator = mSprite.GetComponent<Animator>();
        totalClosed = isClosed;
        // SetClose does not play the animation, so each toggle needs a following CloseAction.
        CloseAction();
    }

    public void SetClose()
    {
        if (isClosed)
        {
            isClosed = false;
        }
        else
        {
            isClosed = true;
        }

    }

    public void CloseAction()
    {
        if (isClosed)
        {
            animator.Play("closed_Forward");
        }
        else
        {
            animator.Play("closed_Back");
        }
    }

    public override void initChunk(int score)
    {
        base.initChunk(score);
        squareType = ColliderSquareType.Switch;
    }

    public override void ResetChunk()
    {
        base.ResetChunk();
        isClosed = totalClosed;
        CloseAction();
        lSprite.enabled = true;
    }

    public override void OnRaycast(int atk)
    {


        // A 9999 hit reaches the base even when closed. An open square then gets a second base
        // call, which returns early if the first already destroyed it.
        if (atk == 9999)
        {
            base.OnRaycast(atk);
            lSprite.enabled = false;
        }

        if (isClosed)
            return;

        base.OnRaycast(atk);
        if (Score <= 0)
        {
            lSprite.enabled = false;
        }
    }

    public override void HideThisCollider()
    {
        base.HideThisCollider();
        lSprite.enabled = false;

    }

    public override void ShowThisCollider()
    {
        base.ShowThisCollider();
        lSprite.enabled = true;
    }
}
