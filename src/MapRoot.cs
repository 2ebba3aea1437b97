/*
 * Holds the playfield. It loads the start-screen background level and keeps the block colliders,
 * the shooting gun and pools for three power-up kinds. Given a position, OnCreateProp may spawn a
 * prop chosen by weight, limited in both count and rate. PropEnQueue returns a prop to its pool.
 * OnTriggerProp queues effects that Update runs one per frame during battle. Round, home and retry
 * transitions reset the gun, tear down the colliders with ShowAndHide and send every active prop
 * back to its queue through CleanAddtionInQueue.
 */
using CommonWorkFlow;
using GracesGames._2DTileMapLevelEditor.Scripts.LevelBuilder;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;
using System.Text;
using CProj;

public class MapRoot : MonoBehaviour {
    public LevelBuilder levelBuilder;
    [SerializeField]
    private Transform _tileLevelTran;
    [HideInInspector]
    public BBGun shootGun;
    public GameObject mouseCollider;
    /// <summary>
    /// 方块列表
    /// </summary>
    private List<ChunkCollider> _baseColliders;
    public List<ChunkCollider> BaseColliders {
        get { return _baseColliders; }
        set { _baseColliders = value; }
    }

    /// <summary>
    /// Spawn weights in the order AddHeard, scattering, Spliting, Null. The index doubles as the
    /// switch case in OnCreateProp. OnSpliting raises entries 1 and 3 at runtime.
    /// </summary>
    List<float> PropWeihgts;
    GameObject AddHeardObj;
    GameObject ScatteringObj;
    GameObject SplitingObj;
    public Transform PropPool;

    /// <summary>
    /// Idle props of each kind, reused before any new one is instantiated.
    /// </summary>
    private Queue<AdditionCollider> propAddtionQueue = new Queue<AdditionCollider>();//对象池
    private Queue<AdditionCollider> propScatteringQueue = new Queue<AdditionCollider>();//对象池
    private Queue<AdditionCollider> propSplitingQueue = new Queue<AdditionCollider>();//对象池

    /// <summary>
    /// Props currently placed in the level, one list per kind. CleanAddtionInQueue moves all of
    /// them back into the matching queue.
    /// </summary>
    private List<AdditionCollider> propAddtionList = new List<AdditionCollider>();//对象池
    private List<AdditionCollider> propScatteringList = new List<AdditionCollider>();//对象池
    private List<AdditionCollider> propSplitingList = new List<AdditionCollider>();//对象池
    //地图根节点里面包含tiledLevel的块
    GameObject mainBottmWall = null;
    public GameObject gameMargin = null;

    //===============
    int MaxSquares;
    /// <summary>
    /// Upper bound for CurrentSequence, the count of props spawned and not yet consumed.
    /// OnCreateProp spawns nothing once the count reaches 8.
    /// </summary>
    int MaxSequence = 8;
    public int CurrentSequence = 0;
    //是否加载完成
    public bool isLoadingFinish = false;
    /// <summary>
    /// Cooldown flag. GetPropInQueue sets it, and a callback scheduled with a 3.5 delay clears it.
    /// While it is true, OnCreateProp returns at once.
    /// </summary>
    [SerializeField]
    private bool PrpoCanCreate = false;


    /// <summary>
    /// Pending prop effects queued by OnTriggerProp. During battle, Update runs at most one per
    /// frame and decrements CurrentSequence for each.
    /// </summary>
    private Queue<CommonWorkFlow.Callback> propC_DeleateQueue = new Queue<Callback>();

    /// <summary>
    /// Loads the three prop prefabs and finds the ShootGun and WallCollider/WallButtom children.
    /// These children must exist, or the Find chains throw a NullReferenceException.
    /// </summary>
    void Awake() {
        AddHeardObj = Resources.Load<GameObject>("Prefab/Square/AddHeardObj");
        ScatteringObj = Resources.Load<GameObject>("Prefab/Square/ScatteringObj");
        SplitingObj = Resources.Load<GameObject>("Prefab/Square/SplitingObj");
        PropWeihgts = new List<float>();
        shootGun = this.transform.Find("ShootGun").GetComponent<BBGun>();
        mainBottmWall = transform.Find("WallCollider/WallButtom").gameObject;
        gameMargin.SetActive(false);
    }

    /// <summary>
    /// Starts the background level and the gun. It then pre-instantiates one prop of each kind, 0.1
    /// seconds apart, parked at (-4,-4,-4) in their queues so the first spawns can reuse them.
    /// </summary>
    IEnumerator Start() {
        StartCoroutine(BackGroundPlayBall());
        this._tileLevelTran = this.levelBuilder.TileLevelParent.transform;
        StartCoroutine(shootGun.BBGunStart());

        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < 1; i++)
        {
            GameObject propObj = Instantiate(AddHeardObj, PropPool);
            propObj.transform.position = Vector3.one * -4;
            propAddtionQueue.Enqueue(propObj.GetComponent<AdditionCollider>());
        }
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < 1; i++)
        {
            GameObject propObj = Instantiate(ScatteringObj, PropPool);
            propObj.transform.position = Vector3.one * -4;
            propScatteringQueue.Enqueue(propObj.GetComponent<AdditionCollider>());
        }
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < 1; i++)
        {
            GameObject propObj = Instantiate(SplitingObj, PropPool);
            propObj.transform.position = Vector3.one * -4;
            propSplitingQueue.Enqueue(propObj.GetComponent<AdditionCollider>());
        }

    }


    //无限子弹模式Move2NextRound
    public void Move2NextRound() {

        // Nothing happens while _WorldBallsPool still holds balls; the round ends only once it is
        // empty.
        if (shootGun._WorldBallsPool.Count > 0)
            return;
        this.shootGun.ReSetGun();
        // With lives left, the lives display is updated and the ball list is rebuilt after a 0.1
        // scheduler delay. With none left, the fail flow below runs.
        if (mGameData.currentLives>0)
        {
            PanelManager.instance.uIBattle.HitLifes(mGameData.currentLives);
            shootGun.isShooting = true;
            GameController._instance.mLogicScheduler.Schedule(() =>
            {
                this.shootGun.InitBallList();
            }, 0.1f);
        }
        else
        {
            PanelManager.instance.uIBattle.HCTGoMoving(0);
            SDKSupervisorDemo._ins.RemoveADS();
            // The settlement and music panels open after a 0.5 delay. OnBattle is cleared at once,
            // which stops prop effects and the Update queue from running.
            GameController._instance.mLogicScheduler.Schedule(() =>
            {
                PanelManager.instance.uIBattle.propGameObj.SetActive(false);
                SoundManager.Instance.PlayChangePanelAudio("shcklnch");
                shootGun.MovingColliderTrans.gameObject.SetActive(false);
                GameController._instance.OpenUISettelment();
                PanelManager.instance.uISettelment.OnHCTweenForFail(1);
                GameController._instance.OpenUIMusic();
                PanelManager.instance.uIMusic.OnHCTweenForMusic(1);
                PanelManager.instance.uISettelment.ShowFailPanel();
            }, 0.5f);
            mGameData.OnBattle = false;
            shootGun.isShooting = true;
            shootGun.isUpPress = true;
        }
        // Both branches end by returning any props still in the level to their pools.
        CleanAddtionInQueue();
    }

    /// <summary>
    /// isLoadingFinish is false during teardown and is set true in the callback. BackGroundPlayBall
    /// then clears it again until the background level has loaded. CurrentSequence is reset so prop
    /// counting starts from zero.
    /// </summary>
    public void GoHomeInit() {
        this.isLoadingFinish = false;
        this.gameMargin.SetActive(false);
        shootGun.ReSetGun();
        SoundManager.Instance.PlayChangePanelAudio("shcklnch");
        CleanAddtionInQueue();
        ShowAndHide(0, () => {
            this.isLoadingFinish = true;
            mGameData.mGameModel = GameModel.UILevel;
            DataManager.LoadLevelStarInfo();
            this.CurrentSequence =0;//每次主页就要清空判断
            shootGun.MovingColliderTrans.gameObject.SetActive(false);
            ShowAndHide(1, null);
        });
    }

    /// <summary>
    /// Returns a prop to the idle queue for its kind; any other PropType is ignored.
    /// </summary>
    public void PropEnQueue(PropType propType,AdditionCollider collider)
    {
        if (propType == PropType.addheard)
        {
            propAddtionQueue.Enqueue(collider);
        }
        else if(propType == PropType.scattering)
        {
            propScatteringQueue.Enqueue(collider);
        }
        else if (propType == PropType.Spliting)
        {
            propSplitingQueue.Enqueue(collider);
        }
    }

    /// <summary>
    /// Reads the four weights in the order OnCreateProp expects. The list is cleared first, so
    /// repeated calls don't stack entries. int.Parse throws on a non-integer string. Also resets
    /// the spawn count.
    /// </summary>
    public void initPropCreate(JsonObject jobj)
    {
        PropWeihgts.Clear();
        PropWeihgts.Add(int.Parse(jobj.GetString("AddHeard")));
        PropWeihgts.Add(int.Parse(jobj.GetString("scattering")));
        PropWeihgts.Add(int.Parse(jobj.GetString("Spliting")));
        PropWeihgts.Add(int.Parse(jobj.GetString("Null")));
        CurrentSequence = 0;
    }
    /// <summary>
    /// Picks a prop by weighted draw. With weights 10, 20, 30, 40 the running sums are 10, 30, 60,
    /// 100. A draw of 25 fails 10 but passes 30, so index 1 (scattering) spawns. A draw above 60
    /// lands on index 3, and nothing spawns.
    /// </summary>
    public void OnCreateProp(Vector3 _position)
    {
        // Returns during the spawn cooldown or when 8 props are already out.
        if (PrpoCanCreate == true)
            return;
        if (this.CurrentSequence >= this.MaxSequence)
            return;
        float sumNum = 0;    //权重和
        for (int i = 0; i < PropWeihgts.Count; i++)
        {
            sumNum += PropWeihgts[i];
        }
        float random = Random.Range(0, sumNum); //生成随机数
        float start = 0;
        for (int i = 0; i < PropWeihgts.Count; i++)
        {
            start += PropWeihgts[i];
            if (random <= start)//比较大小
            {
                switch (i)
                {
                    case 0:
                        GetPropInQueue(propAddtionQueue, 0, AddHeardObj, _position);
                        break;
                    case 1:
                        GetPropInQueue(propScatteringQueue, 1, ScatteringObj, _position);
                        break;
                    case 2:
                        GetPropInQueue(propSplitingQueue, 2, SplitingObj, _position);
                        break;
                    case 3:
                        // Index 3 is the Null weight. The draw succeeds but no prop is made, so
                        // the count and cooldown stay unchanged.
                        return;
                }
                return;
            }
        }
    }
    /// <summary>
    /// Counts the new prop, then reuses a pooled one or instantiates _Cobj under PropPool. It
    /// resets the prop to 0.2 scale at the given position and records it in the active list for
    /// listID: 0 is addition, 1 is scattering, anything else is splitting. Finally it starts the
    /// cooldown.
    /// </summary>
    void GetPropInQueue(Queue<AdditionCollider> _queue, int listID, GameObject _Cobj, Vector3 _Cposition)
    {
        CurrentSequence++;
        AdditionCollider temp;
        if (_queue.Count > 0)
        {
            temp = _queue.Dequeue();
        }
        else
        {
            GameObject other = (Instantiate(_Cobj, PropPool));

            temp = other.GetComponent<AdditionCollider>();

        }
        // SetParent with false keeps local values, so the world position is assigned afterwards to
        // place the prop exactly at _Cposition.
        temp.transform.SetParent(PropPool, false);
        temp.transform.localScale = Vector3.one * 0.2f;
        temp.transform.position = _Cposition;
        temp.isDestory = false;
        temp.InitProp(1);
        if (listID== 0)
        {
            propAddtionList.Add(temp);
        }
        else if (listID == 1)
        {
            propScatteringList.Add(temp);
        }
        else
        {
            propSplitingList.Add(temp);
        }

        PrpoCanCreate = true;
        // The cooldown ends through the shared logic scheduler, so it counts down only while
        // GameController's Update is driving that scheduler.
        GameController._instance.mLogicScheduler.Schedule(() =>
        {
            PrpoCanCreate = false;
        }, 3.5f);
        //启动一个scheduleer,限制canCretae为fale
    }

    /// <summary>
    /// Moves every active prop back into its queue and parks it at the PropPool position minus 2 on
    /// each axis. Then it clears the active lists and any queued trigger effects.
    /// </summary>
    public void CleanAddtionInQueue()
    {
        for (int i = 0; i < propAddtionList.Count; i++)
        {
            propAddtionQueue.Enqueue(propAddtionList[i]);
            propAddtionList[i].StopMoveing(PropPool.position + Vector3.one * -2);
        }
        for (int i = 0; i < propScatteringList.Count; i++)
        {
            propScatteringQueue.Enqueue(propScatteringList[i]);
            propScatteringList[i].StopMoveing(PropPool.position + Vector3.one * -2);
        }
        for (int i = 0; i < propSplitingList.Count; i++)
        {
            propSplitingQueue.Enqueue(propSplitingList[i]);
            propSplitingList[i].StopMoveing(PropPool.position + Vector3.one * -2);
        }
        propAddtionList.Clear();
        propScatteringList.Clear();
        propSplitingList.Clear();
        propC_DeleateQueue.Clear();
    }


    /// <summary>
    /// Effects are deferred to this method so that at most one runs per frame. Each run frees one
    /// slot under the MaxSequence cap.
    /// </summary>
    private void Update()
    {
        if (mGameData.OnBattle == false)
            return;
        if(propC_DeleateQueue.Count>0)
        {
            Callback action = propC_DeleateQueue.Dequeue();
            action();
            this.CurrentSequence--;
        }
    }

    /// <summary>
    /// Type 0 queues a split and any other value queues a scattering. Calls made outside battle are
    /// dropped.
    /// </summary>
    public void OnTriggerProp(int type)
    {
        if (mGameData.OnBattle == false)
            return;
        if (type == 0)
        {
            propC_DeleateQueue.Enqueue(() =>
            {
                OnSpliting();
            });
        }
        else
        {
            propC_DeleateQueue.Enqueue(() =>
            {
                OnScattering();
            });
        }


    }
    
    public void OnSpliting()
    {
        if (mGameData.OnBattle == false)
            return;
        // The pool size is read once, so balls created by this split are not split again.
        int tempNum = shootGun._WorldBallsPool.Count;
        // At 210 balls or more, nothing is split. Instead, the scattering weight rises by 200 and
        // Null by 1000, so weights 10, 20, 30, 40 become 10, 220, 30, 1040 for later draws.
        if (tempNum >= 210)
        {
            PropWeihgts[1] += 200;
            PropWeihgts[3] += 1000;
            return;
        }
        else
        {
            // Each existing ball yields two new ones over the next two frames, so 10 balls become
            // 30.
            for (int i = 0; i < tempNum; i++)
            {
                StartCoroutine(IECreateBall(i));
            }
        }
    }

    /// <summary>
    /// The ball at index is read again after each frame wait, so each new ball appears wherever
    /// that ball has moved to.
    /// </summary>
    IEnumerator IECreateBall(int index)
    {
        yield return new WaitForEndOfFrame();
        shootGun.CreateABall2Pos(shootGun._WorldBallsPool[index].transform.position);
        yield return new WaitForEndOfFrame();
        shootGun.CreateABall2Pos(shootGun._WorldBallsPool[index].transform.position);
    }

    /// <summary>
    /// Fires three balls from 0.2 above MovingColliderTrans: one to the left, one straight up and
    /// one to the right.
    /// </summary>
    public void OnScattering()
    {       
        if (mGameData.OnBattle == false)
            return;
        shootGun.CreateABall2PosByDir(shootGun.MovingColliderTrans.position + Vector3.up * 0.2f, new Vector2(-0.8f, 1));
        shootGun.CreateABall2PosByDir(shootGun.MovingColliderTrans.position + Vector3.up * 0.2f, new Vector2(0, 1));
        shootGun.CreateABall2PosByDir(shootGun.MovingColliderTrans.position + Vector3.up * 0.2f, new Vector2(0.8f, 1));
    }

    /// <summary>
    /// Frees a slot in the spawn count, then adds one life, up to 99. At 99 it returns before the
    /// lives display is refreshed.
    /// </summary>
    public void OnAddHeard()
    {
        this.CurrentSequence--;
        if (mGameData.currentLives >= 99)
            return;
        else if (mGameData.currentLives < 99)
        {
            mGameData.currentLives += 1;
        }
        PanelManager.instance.uIBattle.InitLifes();
    }
    


    /// <summary>
    /// After teardown, it zeroes the square count, passes currentLevel + 1 to OnInitLevelData and
    /// returns the active props to their pools.
    /// </summary>
    public void AgainInit()
    {
        shootGun.ReSetGun();
        ShowAndHide(0, () => {
            mGameData.currentSquareCount = 0;
            GameController._instance.mapRoot.levelBuilder.OnInitLevelData(mGameData.currentLevel + 1);
            CleanAddtionInQueue();
        });
    }

    /// <summary>
    /// Builds the menu background. The StartSceen text asset is split on '%', so it needs at least
    /// three parts: part 1 is parsed as JSON and part 2 goes to the level builder as level data.
    /// When loading calls back, the built chunks become the base colliders, the background balls
    /// are created and isLoadingFinish turns true.
    /// </summary>
    IEnumerator BackGroundPlayBall() {
        #region 读取游戏开始界面的Json
        byte[] bytes = Resources.Load<TextAsset>("config/StartSceen").bytes;
        string text = System.Text.Encoding.Default.GetString(bytes);
        string[] parts = text.Split('%');
        JsonObject jsonObject = SimpleJson.SimpleJson.DeserializeObject<JsonObject>(parts[1]);
        #endregion
        yield return new WaitForSeconds(0.05f);
        this.isLoadingFinish = false;
        this.levelBuilder.LoadLevelUsingStr(parts[2], () => {
            this._baseColliders = this.levelBuilder._AllChunkSqueue;
            CreateBall();
            this.isLoadingFinish = true;
        });
        this._tileLevelTran.position = new Vector3(_tileLevelTran.position.x, 3.94f,0.0f);
    }

    /// <summary>
    /// Mode 0 tears the field down. Every base collider is hidden and returned to the chunk pool if
    /// Normal, or to the fixture pool otherwise. The background balls are destroyed, the bottom
    /// wall is disabled and Call runs synchronously. Mode 1 reloads the background level,
    /// re-enables the bottom wall and ignores Call.
    /// </summary>
    public void ShowAndHide(int index, Callback Call = null) {
        switch (index)
        {
            case 0:
                for (int i = 0; i < _baseColliders.Count; i++)
                {
                    _baseColliders[i].HideThisCollider();
                    if (this._baseColliders[i].SquareType == ColliderSquareType.Normal)
                    {
                        this.levelBuilder.EnQueueChunkPool(_baseColliders[i]);
                    }
                    else
                    {
                        this.levelBuilder.EnQueueFixtionPool(_baseColliders[i]);
                    }
                }
                if (ball.Length>0)
                {
                    for (int i = 0; i < ball.Length; i++)
                    {
                        if (ball[i]!=null)
                        {
                            Destroy(ball[i].gameObject);
                        }
                    }
                }
                mainBottmWall.SetActive(false);//去除底部碰撞              
                if (Call != null)
                    Call();
                break;
            case 1:
                StartCoroutine(BackGroundPlayBall());
                mainBottmWall.SetActive(true);//添加底部碰撞               
                break;
        }
    }

    /// <summary>
    /// The three background balls. They are filled only outside battle and destroyed by
    /// ShowAndHide(0).
    /// </summary>
    RigdiBall[] ball = new RigdiBall[3];
    //背景图添加三个弹弹;
    private void CreateBall()
    {
        if (mGameData.OnBattle == false)
        {
            ball[0] = shootGun.NewBall(new Vector2(1.0f, 5.50f));
            ball[1] = shootGun.NewBall(new Vector2(2.5f, 5.50f));
            ball[2] = shootGun.NewBall(new Vector2(4.0f, 5.50f));
        }
    }

    /// <summary>
    /// On regaining focus, shows a screen ad if one is available and none is playing. It skips this
    /// when mGameData marks an advertisement as playing.
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus == true)
        {
            if (mGameData.isPlayAdvertisement == true)
                return;
            if (SDKSupervisorDemo._ins.HasScreenADS==true&&SDKSupervisorDemo._ins.ADSPlaying==false)
            {
                SDKSupervisorDemo._ins.ShowADS(1,0);
            }
        }

    }

}
