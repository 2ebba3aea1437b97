/*
 * Manages the ball pool and the aim-and-launch cycle. A ball is either idle in a queue, stopped at
 * the drop point, or in play in _WorldBallsPool. BBGunStart fills the queue, InitBallList takes
 * one idle ball as the controlled ball and opens a battle turn, and UnPress launches it upward.
 * While not shooting, Update keeps the controlled ball just above the MovingCollider transform,
 * which follows the pointer's x. While shooting, LateUpdate recycles destroyed balls and calls
 * Move2NextRound on the map root every frame.
 */
using DG.Tweening;
using GameData;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
public class BBGun : MonoBehaviour
{
    #region variables
    public GameObject BallPerfabs;
    private Animator plusSpeedAnim;
    [SerializeField]
    private Vector2 DirectionVec2;
    private Vector2 Origin;
    [SerializeField]
    private bool isPressed;

    [SerializeField]
    public bool isShooting = true;
    [SerializeField]
    public bool isUpPress = false;


    /// <summary>
    /// Balls in play; ReSetGun returns all of them to _TempBallsPool, RecycleBall only the
    /// destroyed ones.
    /// </summary>
    public List<RigdiBall> _WorldBallsPool;
    /// <summary>
    /// Idle, stopped balls; the creation methods dequeue from here before instantiating new ones.
    /// </summary>
    Queue<RigdiBall> _TempBallsPool;
    RigdiBall _CurrentCtrlBall;
    Transform balllistTran;
    public LineRenderer lineRenderer;
    public LineRenderer lineRenderer2;

    private float initBallNum = 60;
    public int ballNum;
    Ray ray;
    #endregion
    #region MyRegion

    /// <summary>
    /// Moved horizontally by pointer input; the controlled ball rides on it until launch.
    /// </summary>
    public Transform MovingColliderTrans;
    public float BallSize = 0.55f;

    private int BallID;

    Vector2 mousePos;
    Vector2 startPos;
    Vector2 endPos;
    List<RaycastResult> results;
    #endregion
    void Awake()
    {
        MovingColliderTrans.gameObject.SetActive(false);
        balllistTran = transform.Find("Balllist");
        plusSpeedAnim = transform.Find("PlusSpeed").GetComponent<Animator>();
        _WorldBallsPool = new List<RigdiBall>();
        _TempBallsPool = new Queue<RigdiBall>();

        Origin = new Vector3(0, -4);
        // Shared drop point, so AddBall and ReSetGun park idle balls at the same spot.
        mGameData.dropPoint = balllistTran.position;
    }

    /// <summary>
    /// Adds 240 idle balls in four batches of 60, 0.1 s apart, so instantiation is spread over
    /// several frames.
    /// </summary>
    public IEnumerator BBGunStart()
    {
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < 60; i++)
        {
            AddBall();
        }
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < 60; i++)
        {
            AddBall();
        }
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < 60; i++)
        {
            AddBall();
        }
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < 60; i++)
        {
            AddBall();
        }
    }
    public void InitBallList()
    {
        initBallNum = 1;

        // Queue.Dequeue throws on an empty queue, so BBGunStart or AddBall must have filled it
        // first.
        _CurrentCtrlBall = _TempBallsPool.Dequeue();

        _CurrentCtrlBall.transform.localScale = Vector3.one * BallSize;
        _CurrentCtrlBall.isCurrentBall = true;
        _WorldBallsPool.Add(_CurrentCtrlBall);


        _CurrentCtrlBall.RemoveDoubleBuff();
        _CurrentCtrlBall.isFirstRefect = false;
        BallID = 0;
        mGameData.OnBattle = true;
        isUpPress = false;
        // With isShooting false, Update pins the ball to the collider and Press/UnPress accept
        // input.
        isShooting = false;




    }
    /// <summary>
    /// Returns every ball in play to the idle queue, stopped at the drop point and flagged
    /// destroyed; the list is cleared only after the loop, so indices stay valid while iterating.
    /// </summary>
    public void ReSetGun()
    {

        for (int i = 0; i < _WorldBallsPool.Count; i++)
        {
            _WorldBallsPool[i].transform.position = balllistTran.position;
            _WorldBallsPool[i].StopMoving();
            _WorldBallsPool[i].SetDestory();
            _TempBallsPool.Enqueue(_WorldBallsPool[i]);

        }
        _WorldBallsPool.Clear();
    }
    /// <summary>
    /// Reuses an idle ball if one exists, else instantiates one. Either way the ball is placed at
    /// pos, given a random direction with each component in [-1, 1], set moving at slow speed and
    /// registered as in play.
    /// </summary>
    public RigdiBall CreateABall2Pos(Vector3 pos)
    {
        RigdiBall tempRigdiBall = null;
        if (_TempBallsPool.Count > 0)
        {
            tempRigdiBall = _TempBallsPool.Dequeue();
        }
        else
        {
            GameObject go = Instantiate(BallPerfabs, pos, Quaternion.identity);
            go.transform.parent = balllistTran;

            go.transform.localScale = Vector3.one * BallSize;
            tempRigdiBall = go.GetComponent<RigdiBall>();
        }
        tempRigdiBall.transform.localScale = Vector3.one * BallSize;
        tempRigdiBall.transform.position = pos;
        tempRigdiBall.SetDirectionVec2(new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0));
        tempRigdiBall.Moving();
        tempRigdiBall.OnSlowSpeed();
        _WorldBallsPool.Add(tempRigdiBall);
        return tempRigdiBall;
    }
    /// <summary>
    /// Same as CreateABall2Pos, but with a direction given by the caller.
    /// </summary>
    public RigdiBall CreateABall2PosByDir(Vector3 pos, Vector3 Dir)
    {
        RigdiBall tempRigdiBall = null;
        if (_TempBallsPool.Count > 0)
        {
            tempRigdiBall = _TempBallsPool.Dequeue();
        }
        else
        {
            GameObject go = Instantiate(BallPerfabs, pos, Quaternion.identity);
            go.transform.parent = balllistTran;

            go.transform.localScale = Vector3.one * BallSize;
            tempRigdiBall = go.GetComponent<RigdiBall>();
        }
        tempRigdiBall.transform.localScale = Vector3.one * BallSize;
        tempRigdiBall.transform.position = pos;
        tempRigdiBall.SetDirectionVec2(Dir);
        tempRigdiBall.Moving();
        tempRigdiBall.OnSlowSpeed();
        _WorldBallsPool.Add(tempRigdiBall);
        return tempRigdiBall;
    }
    /// <summary>
    /// Always instantiates a new ball, drawn at half alpha, and adds it to neither pool, so
    /// RecycleBall and ReSetGun never reclaim it.
    /// </summary>
    public RigdiBall NewBall(Vector3 pos)
    {
        GameObject go = Instantiate(BallPerfabs, pos, Quaternion.identity);
        go.transform.parent = balllistTran;

        go.transform.localScale = Vector3.one * BallSize;
        RigdiBall tempRigdiBall = go.GetComponent<RigdiBall>();
        tempRigdiBall.sprite.color = new Color(1f, 1f, 1f, 0.5f);
        tempRigdiBall.transform.position = pos;
        tempRigdiBall.SetDirectionVec2(new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0));
        tempRigdiBall.Moving();
        tempRigdiBall.OnSlowSpeed();

        return tempRigdiBall;
    }
    /// <summary>
    /// Handlers are attached while enabled and detached on disable, so a disabled gun gets no press
    /// events.
    /// </summary>
    void OnEnable()
    {
        InputManager.OnPress += Press;
        InputManager.OnUnPress += UnPress;
    }

    void OnDisable()
    {
        InputManager.OnPress -= Press;

        InputManager.OnUnPress -= UnPress;
    }
    /// <summary>
    /// Creates a stopped idle ball at the drop point and queues it without putting it in play.
    /// </summary>
    public void AddBall()
    {
        GameObject go = Instantiate(BallPerfabs, mGameData.dropPoint, Quaternion.identity);
        go.transform.parent = balllistTran;
        go.transform.position = mGameData.dropPoint;
        go.transform.localScale = Vector3.one * BallSize;
        RigdiBall tempRigdiBall = go.GetComponent<RigdiBall>();
        tempRigdiBall.StopMoving();
        _TempBallsPool.Enqueue(tempRigdiBall);
    }

    /// <summary>
    /// Runs after Update each frame and acts only while shooting in battle with balls in play.
    /// </summary>
    void LateUpdate()
    {

        if (_WorldBallsPool.Count > 0 && mGameData.OnBattle && isShooting)
        {
            RecycleBall();
            GameController._instance.mapRoot.Move2NextRound();
        }
    }



    private GameObject go;
    /// <summary>
    /// Works only in battle and outside the shop. On press the selected UI object is recorded, and
    /// while a press that began on Clone, Shoot or PauseButton is held, the whole update is
    /// skipped.
    /// </summary>
    void Update()
    {
        if (mGameData.OnBattle && !PanelManager.instance.uiMain.isInShop)
        {
            if (mGameData.currentOperation == 0 && Input.GetMouseButtonDown(0))
            {
                go = EventSystem.current.currentSelectedGameObject;
            }

            if (mGameData.currentOperation == 0 && Input.GetMouseButton(0))
            {
                if (go != null)
                {
                    if (go.name.Equals("Clone") || go.name.Equals("Shoot") || go.name.Equals("PauseButton"))
                        return;
                }

                if (WindowSwitch.instance.curPanel.name != "UIBattle")
                {
                    return;
                }

                // z = 10 is the distance from the camera used for the conversion; the world x is
                // clamped to -0.13..5.13 before moving the collider.
                mousePos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10));
                MovingColliderTrans.position = new Vector3(Mathf.Clamp(mousePos.x, -0.13000011f, 5.13f), MovingColliderTrans.position.y, 0);
            }

            if (isShooting)
            {
                return;
            }
            // The ball sits 0.14 units above the collider; for example, a collider at (2, -4) puts
            // the ball at (2, -3.86).
            _CurrentCtrlBall.transform.position = MovingColliderTrans.position + Vector3.up * 0.14f;
        }

    }
    /// <summary>
    /// Scratch list: destroyed balls are gathered first and removed afterwards, because removing
    /// from _WorldBallsPool while indexing over it would skip entries.
    /// </summary>
    List<RigdiBall> TempDestory = new List<RigdiBall>();
    public void RecycleBall()
    {
        TempDestory.Clear();
        for (int i = 0; i < _WorldBallsPool.Count; i++)
        {
            if (_WorldBallsPool[i].GetIsDestory())
            {
                TempDestory.Add(_WorldBallsPool[i]);
            }
        }
        for (int i = 0; i < TempDestory.Count; i++)
        {
            _WorldBallsPool.Remove(TempDestory[i]);
            _TempBallsPool.Enqueue(TempDestory[i]);
        }
    }

    /// <summary>
    /// Ignored during a shot; otherwise records a fresh press.
    /// </summary>
    private void Press(Vector3 posPress)
    {
        if (isShooting)
        {
            return;
        }
        isPressed = true;
        isUpPress = false;
    }

    /// <summary>
    /// Launches on release, but only on the UIBattle panel, not mid-shot and not in the shop. The
    /// ball is aimed straight up. In LevelBattle mode isShooting is set at once to block further
    /// input, Moving starts 0.01 s later and isCurrentBall clears at 0.1 s.
    /// </summary>
    private void UnPress()
    {

        if (WindowSwitch.instance.curPanel.name != "UIBattle")
        {
            return;
        }


        if (isShooting)
        {
            return;
        }

        if (PanelManager.instance.uiMain.isInShop)
        {
            return;
        }

        isPressed = false;
        _CurrentCtrlBall.SetDirectionVec2(Vector3.up);
        if (mGameData.mGameModel == GameModel.LevelBattle)
        {

            isShooting = true;
            isUpPress = true;
            GameController._instance.mLogicScheduler.Schedule(() =>
            {
                _CurrentCtrlBall.Moving();
            }, 0.01f);
            GameController._instance.mLogicScheduler.Schedule(() =>
            {
                _CurrentCtrlBall.isCurrentBall = false;
            }, 0.1f);
        }
    }
}
