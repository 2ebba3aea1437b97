/*
 * A falling prop that, during battle, is set off on its first contact with an object named
 * WallButtomTest or MovingCollider. InitProp starts it moving down, and MineTrigger hides it and
 * applies its effect. Reaching the bottom wall decrements the map's current sequence. Reaching
 * MovingCollider plays a sound, turns on an effect object and calls the map root according to
 * propType. HasUsed is set by the base MineTrigger and cleared by ShowThisCollider, so each prop
 * fires once per show.
 */
using UnityEngine;
public class AdditionCollider : PropBaseCollider
{
    public PropType propType;
    private Rigidbody2D _rigid;
    public GameObject heartEffect;
    public GameObject scatteringEffect;
    public GameObject SplitingEffect;

    public override void Awake()
    {
        base.Awake();
        _rigid = GetComponent<Rigidbody2D>();

    }



    /// <summary>
    /// Contacts are ignored outside battle and after first use, and every other collider is
    /// ignored.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!mGameData.OnBattle)
            return;
        if (!HasUsed)
        {
            if (other.name.Equals("WallButtomTest") ||
               other.name.Equals("MovingCollider"))
            {
                MineTrigger(other);
            }
        }
    }
    /// <summary>
    /// The base InitProp resets state and shows the prop, then velocity is set to one unit per
    /// second straight down.
    /// </summary>
    public override void InitProp(int roundTime)
    {
        base.InitProp(roundTime);
        _LiveRound = roundTime;
        mSprite.enabled = true;

        _rigid.velocity = -Vector3.up;
        ShowThisCollider();
    }


    /// <summary>
    /// Halts the fall and snaps the prop to EndPos, which the caller supplies.
    /// </summary>
    public void StopMoveing(Vector3 EndPos)
    {
        _rigid.velocity = Vector3.zero;
        transform.position = EndPos;
    }
    /// <summary>
    /// The base call marks the prop used and destroyed, and hiding comes before the branch, so the
    /// prop disappears whichever object it hit.
    /// </summary>
    public override void MineTrigger(Collider2D other)
    {
        base.MineTrigger(other);
        mSprite.enabled = false;
        _rigid.velocity = Vector3.zero;

        HideThisCollider();

        if (other.name.Equals("WallButtomTest"))
        {
            GameController._instance.mapRoot.CurrentSequence--;
        }
        else if (other.name.Equals("MovingCollider"))
        {
            if (propType == PropType.addheard)
            {
                SoundManager.Instance.PlayPropHeartAudio();

                GameController._instance.mapRoot.OnAddHeard();
                heartEffect.SetActive(true);
            }
            else if (propType == PropType.scattering)
            {
                SoundManager.Instance.PlayPropAudio();

                // OnTriggerProp receives 1 for scattering here and 0 for splitting below.
                GameController._instance.mapRoot.OnTriggerProp(1);
                scatteringEffect.SetActive(true);
            }
            else if (propType == PropType.Spliting)
            {
                SoundManager.Instance.PlayPropAudio();

                SplitingEffect.SetActive(true);
                GameController._instance.mapRoot.OnTriggerProp(0);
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
        isDestory = false;
        HasUsed = false;
    }
}
