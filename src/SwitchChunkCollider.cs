using UnityEngine;

public class SwitchChunkCollider : ChunkCollider
{
    //if is close be true;else not;
    public bool isClosed;
    private bool totalClosed;
    Animator animator;
    private SpriteRenderer sp1;
    public override void Awake()
    {
        squareType = ColliderSquareType.Switch;
        base.Awake();
        sp1 = mSprite.transform.Find("lSprite").GetComponent<SpriteRenderer>();
        animator = mSprite.GetComponent<Animator>();
        totalClosed = isClosed;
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
        sp1.enabled = true;
    }

    public override void OnRaycast(int atk)
    {


        if (atk == 9999)
        {
            base.OnRaycast(atk);
            sp1.enabled = false;
        }

        if (isClosed)
            return;

        base.OnRaycast(atk);
        if (Score <= 0)
        {
            sp1.enabled = false;
        }
    }

    public override void HideThisCollider()
    {
        base.HideThisCollider();
        sp1.enabled = false;

    }

    public override void ShowThisCollider()
    {
        base.ShowThisCollider();
        sp1.enabled = true;
    }
}
