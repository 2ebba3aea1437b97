/*
 * Base for collectable props, tracking whether the prop has fired (HasUsed) and its remaining
 * rounds (LiveRound). InitProp re-arms and shows it, MineTrigger marks it used and destroyed, and
 * subclasses add their effect after calling the base.
 */
using UnityEngine;

public class PropBaseCollider : BaseCollider
{
    [SerializeField]
    protected bool _HasUsed;

    protected int _LiveRound;

    #region Public Attribute
    public bool HasUsed
    {
        get => _HasUsed;
        set
        {
            _HasUsed = value;
        }
    }

    public int LiveRound => _LiveRound;
    #endregion

    public virtual void Awake()
    {
        colliderType = ColliderType.Prop;
        _LiveRound = 0;
        _HasUsed = false;

    }

    public virtual void InitProp(int roundTime)
    {
        _LiveRound = roundTime;
        _HasUsed = false;
        // The accessors fill the collider and sprite fields before ShowThisCollider reads them
        // directly.
        mboxCollier.enabled = true;
        mSprite.enabled = true;
        isDestory = false;
        ShowThisCollider();

    }

    public virtual void MineTrigger(Collider2D other)
    {
        _HasUsed = true;
        isDestory = true;
    }

    public override void HideThisCollider()
    {
        base.HideThisCollider();
    }

    public override void ShowThisCollider()
    {
        base.ShowThisCollider();
        _HasUsed = false;
    }
}
