/*
 * A square that explodes once its score reaches zero or below: after the normal damage handling it
 * calls ExpChunk to hit its neighbours.
 */
using System.Collections.Generic;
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
    /// <summary>
    /// ExpChunk skips squares already destroyed, including this one after the base call, so chained
    /// booms spread outward and do not loop back.
    /// </summary>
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
        // Set after base init, which leaves squareType alone; as non-Normal, the square is skipped
        // by ColorInit.
        squareType = ColliderSquareType.Boom;
    }
    public override void ResetChunk()
    {
        base.ResetChunk();
    }

    // 爆炸：周围一格（含斜角）还没碎的方块都受 9999 的攻击
    private void ExpChunk()
    {
        List<ChunkCollider> chunks = GameController._instance.mapRoot.BaseColliders;
        for (int i = 0; i < chunks.Count; i++)
        {
            // For example, a boom at (4, 6) reaches x 3..5 and y 5..7.
            if (!chunks[i].isDestory && Mathf.Abs(chunks[i].Pos_x - Pos_x) <= 1 && Mathf.Abs(chunks[i].Pos_y - Pos_y) <= 1)
            {
                chunks[i].OnRaycast(9999);
            }
        }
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
