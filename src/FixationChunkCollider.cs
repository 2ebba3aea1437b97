/*
 * A square that ordinary hits cannot break: each hit only plays the brick sound, and only a 9999
 * hit on a square whose score is already zero or below hides and destroys it.
 */
using UnityEngine;

public class FixationChunkCollider : ChunkCollider
{
    public override void Awake()
    {
        squareType = ColliderSquareType.fixation;
        mboxCollier = GetComponent<Collider2D>();
        isDestory = false;
    }
    public override void initChunk(int score)
    {

    }
    public override void ResetChunk()
    {

    }

    public override void OnRaycast(int atk)
    {
        SoundManager.Instance.PlayBrickAudio();

        if (atk == 9999)
        {
            if (Score <= 0)
            {
                isDestory = true;
                mSprite.enabled = false;
                mboxCollier.enabled = false;
            }
        }
    }
}
