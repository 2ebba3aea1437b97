/*
 * Moves the ball with a Rigidbody2D and adjusts its velocity after each collision instead of
 * casting rays. SetDirectionVec2 stores a velocity of MovingForce along the chosen heading, and
 * Moving then makes the body dynamic and applies it, so the two must be called in that order. On
 * each contact the paddle sets a new heading from where it was struck, and the bottom wall flags
 * the ball destroyed and starts its return. Other colliders take the attack and get a small angle
 * nudge that breaks near-flat or near-vertical bounces. While the ball is returning, Update holds
 * it kinematic at mGameData.dropPoint every frame.
 */
using UnityEngine;

public class RigdiBall : MonoBehaviour
{

    public float MovingForce;
    private float CurrentForce;
    [SerializeField]
    private Vector2 DirectionVec2;
    public Collider2D mcollider;
    private Collider2D totalCollider;

    [SerializeField]
    private bool goMoveing;
    [SerializeField]
    private bool move2placement;
    [SerializeField]
    private bool isDestory;

    /// <summary>
    /// 获取改变速度的后Move方向向量
    /// </summary>
    public Vector2 BallDir {
        get {
            return DirectionVec2;
        }
    }

    /// <summary>
    /// 小球的ID
    /// </summary>
    public int ID;

    /// <summary>
    /// 小球精灵
    /// </summary>
    [HideInInspector]
    public SpriteRenderer sprite;

    /// <summary>
    /// 双倍弹药高亮颜色
    /// </summary>
    private Color hightColor;
    private Color DefineColor;
    private Vector3 DefineScale;

    /// <summary>
    /// 子弹反弹进入的碰撞点
    /// </summary>
    private Vector3 RefPoint;

    /// <summary>
    /// 起始随机发射小球的射线生成点
    /// </summary>
    public Transform[] RayPoint;

    public bool isCurrentBall;

    /// <summary>
    /// 是否有反弹的碰撞点
    /// </summary>
    private bool hasRefPoint;

    private Rigidbody2D _rigidbody;
    /// <summary>
    /// 子弹攻击力
    /// </summary>
    int atk = 1;
    public int Attack {
        get {
            return atk;
        }
        set {
            atk = value;
        }
    }

    public bool IsHasDoubleBuff = false;

    /// <summary>
    /// 是否匿藏子弹
    /// </summary>
    [SerializeField]
    private bool isInHasCollider;
    [HideInInspector]
    public bool isFirstRefect;

    [SerializeField]
    private bool CanChangeSpeed = true;//闪电球

    public bool isWork = true;

    private void Awake()
    {
        sprite = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        mcollider = GetComponent<Collider2D>();
        _rigidbody = GetComponent<Rigidbody2D>();
        DefineColor = sprite.color;
        DefineScale = sprite.transform.localScale;
        hightColor = new Color(1, 216 / 255f, 220 / 255f, 1);
        totalCollider = mcollider;
    }

    /// <summary>
    /// 返回子弹销毁状态
    /// </summary>
    /// <returns></returns>
    public bool GetIsDestory()
    {
        return isDestory;
    }

    public void Moving()
    {
        goMoveing = true;
        SetMove2placement(false);
        isDestory = false;
        _rigidbody.isKinematic = false;
        totalCollider = mcollider;
        // Applies the velocity prepared by SetDirectionVec2; without that call, whatever
        // DirectionVec2 last held is applied.
        _rigidbody.velocity = DirectionVec2;
    }
    public void StopMoving()
    {
        goMoveing = false;
        SetMove2placement(false);
        _rigidbody.velocity = Vector2.zero;
        // Setting the body kinematic with zero velocity keeps physics from moving the ball until
        // Moving runs again.
        _rigidbody.isKinematic = true;
    }

    public void DoubleBuff() {
        Attack = 2;
        sprite.transform.localScale = Vector3.one * 0.33f;
        sprite.color = hightColor;
        IsHasDoubleBuff = true;
    }

    public void RemoveDoubleBuff() {
        goMoveing = false;
        SetMove2placement(false);
        isDestory = false;
        Attack = 1;
        sprite.transform.localScale = DefineScale;
        sprite.color = DefineColor;
        IsHasDoubleBuff = false;
    }

    public void SetDirectionVec2(Vector2 value) {
        CurrentForce = MovingForce;
        // Resets the force to MovingForce and scales the unit heading by it. For example, value
        // (3, 4) with MovingForce 10 gives (6, 8).
        DirectionVec2 = CurrentForce * value.normalized;
    }

    /// <summary>
    /// 给小球减速
    /// </summary>
    public void OnSlowSpeed() {
        // Only velocities set later in ChangeVert use the reduced force, and the current velocity
        // is not rescaled. Each call takes 10% off and schedules a full restore with a delay of 1.
        CurrentForce *= 0.9f;
        GameController._instance.mLogicScheduler.Schedule(() => {
            CurrentForce = MovingForce;
        }, 1f, string.Empty);
    }

    public void SetMove2placement(bool value)
    {
        move2placement = value;
    }

    public void SetDestory()
    {
        isDestory = true;
    }


    private void Update() {
        // Runs every frame while the ball is returning, so it stays pinned at the drop point until
        // Moving, StopMoving or SetMove2placement(false) clears the flag. goMoveing stays true
        // meanwhile.
        if (goMoveing && move2placement) {
            _rigidbody.velocity = Vector2.zero;
            _rigidbody.isKinematic = true;
            _rigidbody.transform.position = mGameData.dropPoint;
        }
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        // Collisions are ignored unless the ball is launched and not already returning.
        if (other.collider != null && goMoveing && !move2placement)
        {
            ChangeVert(other);
        }
    }

    void ChangeVert(Collision2D other) {
        // The current ball skips all handling, including the isFirstRefect update at the end.
        if (isCurrentBall) {
            return;
        }
        if (other.collider.name == "WallButtomTest")
        {
            isDestory = true;
            // Update picks this up on the next frame and parks the ball at the drop point.
            move2placement = true;
        }
        else if (other.collider.name == "MovingCollider") {
            SoundManager.Instance.PlayBrickAudio();
            // Uses the first contact point. dis measures how far that point lies from the paddle
            // centre, and dir is zero or positive when the contact is left of centre.
            var dis = Vector3.Distance(other.contacts[0].point, GameController._instance.mapRoot.shootGun.MovingColliderTrans.position);
            var dir = GameController._instance.mapRoot.shootGun.MovingColliderTrans.position.x - other.contacts[0].point.x;
            dis = dis / (1 + dis);
            if (dir >= 0)
            {
                // Contacts at or below height 1.99 send the ball downward and higher ones send it
                // upward, with the horizontal part growing with dis.
                if (other.contacts[0].point.y <= 1.99f)
                {
                    DirectionVec2 = new Vector3(dis,-1,0);
                }
                else
                {
                    DirectionVec2 = new Vector3(-dis, 1, 0);
                }
            }
            else {
                if (other.contacts[0].point.y <= 1.99f)
                {
                    DirectionVec2 = new Vector3(-dis, -1, 0);
                }
                else
                {
                    DirectionVec2 = new Vector3(dis, 1, 0);
                }
            }
            // Normalising and then scaling by CurrentForce fixes the speed at CurrentForce however
            // far off-centre the hit was. The early return leaves isFirstRefect unchanged.
            DirectionVec2 = DirectionVec2.normalized;
            DirectionVec2 *= CurrentForce;
            _rigidbody.velocity = DirectionVec2;
            return;
        }
        else
        {
            // A collider named Layer 0 only plays the bounce sound. Every other collider gets the
            // attack, with OnRaycast required in battle and OnHitCast optional otherwise.
            if (!other.collider.name.Equals("Layer 0"))
            {
                if (mGameData.OnBattle)
                {
                    other.collider.gameObject.SendMessage("OnRaycast", atk);
                }
                else
                {
                    other.collider.gameObject.SendMessage("OnHitCast", atk, SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                //播放碰撞音效
                SoundManager.Instance.PlayBrickAudio();
            }

            // Only two cases are corrected. A bounce whose velocity components are both at least
            // 0.1 in size keeps the velocity the physics engine gave it.
            Vector3 speed = _rigidbody.velocity.normalized;
            // Near-horizontal motion gets a vertical nudge, and the nudged vector is not
            // renormalised, so the speed rises slightly. For example, (0.998, 0.05) plus 0.2 gives
            // (0.998, 0.25), which at CurrentForce 10 is a speed of about 10.29.
            if (speed.y > -0.1f && speed.y < 0.1f)//下墙+上墙
            {
                DirectionVec2 = speed;
                if (other.collider.name.Equals("WallButtom"))
                {
                    DirectionVec2.y -= 0.3f;
                }
                else
                {
                    DirectionVec2.y += Random.Range(-0.3f, 0.3f);
                }
                _rigidbody.velocity = DirectionVec2 * CurrentForce;
            }
            else if (speed.x > -0.1f && speed.x < 0.1f)//左墙+右墙
            {
                DirectionVec2 = speed;
                // Near-vertical motion is pushed 0.3 away from a side wall. Other colliders get a
                // random ±0.3 only after the first reflection; before that, the velocity is just
                // rescaled to CurrentForce along its current direction.
                if (other.collider.name.Equals("WallLeft"))
                {
                    DirectionVec2.x += 0.3f;
                }
                else if (other.collider.name.Equals("WallRight"))
                {
                    DirectionVec2.x -= 0.3f;
                }
                else {
                    if (isFirstRefect)
                    {
                        // Random.Range with ints excludes the upper bound, so a is 0 or 1 with
                        // equal chance.
                        int a = Random.Range(0, 2);
                        if (a == 0)
                        {
                            DirectionVec2.x += 0.3f;
                        }
                        else
                        {
                            DirectionVec2.x -= 0.3f;
                        }
                    }
                }
                _rigidbody.velocity = DirectionVec2 * CurrentForce;
            }

        }
        // Set after any non-paddle collision the ball handles, so from then on near-vertical hits
        // on other colliders get the random sideways nudge.
        isFirstRefect = true;
    }
}
