/*
 * Casts a row of short rays along the ball's heading on every fixed step and reacts to the first
 * collider any of them touches. The paddle redirects the ball according to where it was struck.
 * The bottom wall marks the ball destroyed and starts its return. Any other collider receives the
 * ball's attack through SendMessage. Moving must be called before casting starts, and either
 * StopMoving or a bottom-wall hit that sets move2placement ends it. SetDirectionVec2 sets the
 * heading by rotating the transform.
 */
using UnityEngine;

public class BaseBall : MonoBehaviour
{
    public float MovingForce;
    private float CurrentForce;
    private Vector3 StartPoint;
    private Vector3 Origin;
    private RaycastHit HitInfo;
    //射线的长度
    private float _LengthOfRay;
    //射线的数量
    public int NumOfRays = 10;
    //射线间的间距
    public float DistanceBetweenRays;

    [SerializeField]
    private Vector2 DirectionVec2;

    private Ray ray;

    public Collider2D mcollider;

    private BezierBase bezierBase;

    [SerializeField]
    private Collider2D totalCollider;

    [SerializeField]
    private bool goMoveing;
    [SerializeField]
    private bool move2placement;
    [SerializeField]
    private bool isDestory;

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

    /// <summary>
    /// 是否有反弹的碰撞点
    /// </summary>
    private bool hasRefPoint;

    public bool IsHasDoubleBuff = false;

    /// <summary>
    /// 小球的原点
    /// </summary>
    public Vector3 BallOrigin
    {
        get
        {
            return Origin;
        }
    }

    /// <summary>
    /// 小球的射击长度
    /// </summary>
    public float LengthOfRay
    {
        get
        {
            return _LengthOfRay;
        }
    }
    /// <summary>
    /// 射线方向
    /// </summary>
    public Vector2 BallDir {
        get {
            return DirectionVec2;
        }
    }

    /// <summary>
    /// 贝塞尔曲线
    /// </summary>
    public BezierBase Bezier {
        get {
            return bezierBase;
        }
    }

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

    private void Awake()
    {
        sprite = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        bezierBase = GetComponent<BezierBase>();
        mcollider = GetComponent<Collider2D>();
        // The ray length is 1.2 times the collider's full height (2.4 times the half-height
        // extent), so a collider 1 unit tall gives rays 1.2 long.
        _LengthOfRay = 2.4f*mcollider.bounds.extents.y;
        totalCollider = mcollider;
        // Spreads half the collider's width over NumOfRays − 1 gaps, so NumOfRays must be above 1.
        // With 10 rays and an x extent of 0.45, the spacing is 0.05.
        DistanceBetweenRays = mcollider.bounds.extents.x / (NumOfRays - 1);
        DefineColor = sprite.color;
        DefineScale = sprite.transform.localScale;
        hightColor = new Color(1, 216 / 255f, 220 / 255f, 1);

    }

    /// <summary>
    /// 返回子弹销毁状态
    /// </summary>
    /// <returns></returns>
    public bool GetIsDestory()
    {
        return isDestory;
    }

    /// <summary>
    /// Starts ray casting from the next fixed step, clears any pending return or destroyed state,
    /// and restores the full force.
    /// </summary>
    public void Moving() {
        goMoveing = true;
        totalCollider = mcollider;
        SetMove2placement(false);
        isDestory = false;
        CurrentForce = MovingForce;
    }
    public void StopMoving()
    {
        goMoveing = false;
        SetMove2placement(false);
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
        // Rotates the ball so its local up axis points along value, then reads the world-space up
        // back as the direction. The stored vector is therefore unit length whatever length value
        // had.
        Vector3 euler = Quaternion.FromToRotation(Vector3.up, value.normalized).eulerAngles;
        transform.localRotation = Quaternion.Euler(euler);
        DirectionVec2 = transform.TransformDirection(Vector3.up);
    }

    /// <summary>
    /// 给小球减速
    /// </summary>
    public void OnSlowSpeed() {
        // Each call cuts the current force by 10% and schedules a restore to the full MovingForce
        // with a delay of 1. Two quick calls give 0.81 times the force until the first restore
        // fires, and that restore already returns it to full.
        CurrentForce *= 0.9f;
        GameController._instance.mLogicScheduler.Schedule(() => {
            CurrentForce = MovingForce;
        }, 1f, string.Empty);
    }

    public void SetMove2placement(bool value) {
        move2placement = value;
    }

    public void SetDestory()
    {
        isDestory = true;
    }


    private void FixedUpdate()
    {
        // Casting happens only while launched and not heading back to the drop point, so a
        // bottom-wall hit that sets move2placement stops it.
        if (goMoveing && !move2placement) {
            if (!OnRaycasting()) {
                if (hasRefPoint)
                {
                    hasRefPoint = false;
                }
            }
        }
    }


    RaycastHit2D hit;

    RaycastHit2D[] hits = new RaycastHit2D[2];
    /// <summary>
    /// 射线碰撞
    /// </summary>
    /// <returns></returns>
    bool OnRaycasting() {
        if (!goMoveing)
        {
            return false;
        }

        // RayPoint must hold at least NumOfRays transforms. The first ray that hits anything
        // decides the outcome and ends the loop, so only one collider is handled per step. Origin
        // is left at the ray point that hit or, on a miss, at the last one tried.
        for (int i = 0; i < NumOfRays; i++)
        {
            ///射线起始原点
            Origin = RayPoint[i].position;
            ///发射射线
            ray = new Ray(Origin, DirectionVec2);
            //射线碰撞
            hit = Physics2D.Raycast(Origin, ray.direction, LengthOfRay, 5632);
            if (hit.collider != null)
            {
                if (hit.collider.name.Equals("MovingCollider"))
                {
                    // dis is the straight distance from the hit to the paddle's centre, so it
                    // grows with how far off-centre the ball struck. dir is zero or positive when
                    // the hit lies left of the centre.
                    float dis = Vector3.Distance(hit.point, GameController._instance.mapRoot.shootGun.MovingColliderTrans.position);
                    float dir = GameController._instance.mapRoot.shootGun.MovingColliderTrans.position.x - hit.point.x;
                    if (dir >= 0)
                    {
                        // Hits at or below height 1.948 send the ball downward and higher ones
                        // send it upward. For example, a hit 0.4 left of centre above that height
                        // gives (−0.4, 1), up and to the left. The vector is not normalised.
                        if (hit.point.y <= 1.948f)
                        {
                            DirectionVec2 = new Vector3(dis, -1, 0);
                        }
                        else
                        {
                            DirectionVec2 = new Vector3(-dis, 1, 0);
                        }
                    }
                    else
                    {
                        if (hit.point.y <= 1.948f)
                        {
                            DirectionVec2 = new Vector3(-dis, -1, 0);
                        }
                        else
                        {
                            DirectionVec2 = new Vector3(dis, 1, 0);
                        }
                    }
                }
                else if (hit.collider.name.Equals("WallButtomTest"))
                {
                    // Marks the ball destroyed and, through move2placement, stops further casting.
                    isDestory = true;
                    move2placement = true;
                }
                else {
                    // In battle the target must have an OnRaycast receiver; otherwise OnHitCast is
                    // optional. Nothing here stops the same collider from being sent the message
                    // again on later steps while it stays within ray length.
                    if (mGameData.OnBattle)
                    {
                        hit.collider.gameObject.SendMessage("OnRaycast", atk);
                    }
                    else {
                        hit.collider.gameObject.SendMessage("OnHitCast", atk, SendMessageOptions.DontRequireReceiver);
                    }  
                }
                return true;
            }
        }
        return false;
    }
}
