using DG.Tweening;
using GameData;
using UnityEngine;

public class BoomSquareCollider : ChunkCollider
{
    public override void Awake()
    {
        base.Awake();
    }
    #region private Method
    public override void OnRaycast(int atk)
    {
        base.OnRaycast(atk);
        if(Score <= 0)
        {
            ExpChunk();
        }
    }
    #endregion



    public override void initChunk(int score)
    {
        base.initChunk(score);
        squareType = ColliderSquareType.Boom;
    }
    public override void ResetChunk()
    {
        base.ResetChunk();
    }

    private void ExpChunk()
    {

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
