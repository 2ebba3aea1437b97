/*
 * Acts as the scene-wide singleton that starts the game. Awake registers the static instance, sets
 * the frame rate and starts data loading. Start then opens the level-select and main UI panels
 * through the panel manager. Update advances a frame counter and passes it to the shared logic
 * scheduler, which other scripts use for delayed callbacks. Each Open method pairs a panel name
 * with its Resources prefab path and an opening mode.
 */
using SimpleJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CProj;

public class GameController : MonoBehaviour {
    /// <summary>
    /// Set in Awake. Other scripts reach the controller and its scheduler through this field, so it
    /// stays null until this component has awoken.
    /// </summary>
    public static GameController _instance;
    public LogicScheduler mLogicScheduler = new LogicScheduler();
    public ShakeCamera shakeCamera;
    /// <summary>
    /// Counts Update calls since start. It is passed to the scheduler before being incremented, so
    /// the first logic loop sees 0.
    /// </summary>
    private int mLogicLoopIndex;
    public int logicLoopIndex {
        get {
            return mLogicLoopIndex;
        }
    }
    //--------------------------
    [HideInInspector]
    public PanelManager pm;//全面板管理器
    //------------------------

    // 用于保存引用
    public MapRoot mapRoot;
    public BaseView currentView;
    public AudioSource audioCtrl;//声音管理器
    public DataManager dataManager;
    [HideInInspector]
    public Purchaser purchaser;
    [HideInInspector]
    public CommonWorkFlow.WebRequestMonitor _webRequestMonitor;

    private void Awake() {
        _instance = this;
        purchaser = this.GetComponent<Purchaser>();
        _webRequestMonitor = this.GetComponent<CommonWorkFlow.WebRequestMonitor>();
        Application.targetFrameRate = TimeHelper.LogicFrameRate;//小于帧率（可解决滑动卡顿问题）
        // Unity ignores targetFrameRate while vSync is on, so turning vSync off lets the logic
        // frame rate set above take effect.
        QualitySettings.vSyncCount = 0;
        dataManager = this.GetComponent<DataManager>();
        this.LoadDB();
	}

    /// <summary>
    /// Runs as a coroutine. At the end of the first frame, level select is opened and closed again,
    /// and UIMain opens one frame later, so level select has been opened once before the main menu
    /// appears.
    /// </summary>
    IEnumerator Start() {
        this.pm = PanelManager.instance;
        Physics2D.queriesStartInColliders = false;//射线检测不检测起点所在的碰撞体

        yield return new WaitForEndOfFrame();
        this.OpenLevelSelect();
        this.pm.CloseCurrentPanel();

        yield return new WaitForEndOfFrame();
        this.OpenUIMain();
    }

    void Update() {
        this.OnLocalLoop();
        mLogicLoopIndex++;
    }

    void OnLocalLoop() {
        mLogicScheduler.OnLogicLoop(mLogicLoopIndex);
    }

    /// <summary>
    /// Data loading runs as a coroutine, so Awake returns before the database has finished loading.
    /// </summary>
    void LoadDB() {
        StartCoroutine(dataManager.DataLoadingAwake());
    }

    void OnApplicationQuit() {
        DataManager.SavePlayerDataNormal();
    }

    public  void OpenUIMain() {
        this.pm.OpenPanel<UIMain>("UIMain", "Prefab/UI/UIMain",OpenPanelType.Open_Mul);
    }

    public void OpenUIBattle() {
        this.pm.OpenPanel<UIBattle>("UIBattle", "Prefab/UI/UIBattle",OpenPanelType.Open_Mul);
    }

    public void OpenUISetting() {
        this.pm.OpenPanel<UISetting>("UISetting", "Prefab/UI/UISetting", OpenPanelType.Open_NotDisable);
    }

    public void OpenUISettelment() {
        this.pm.OpenPanel<UISettelment>("UISettelment", "Prefab/UI/UISettelment", OpenPanelType.Open_NotDisable);
    }

    public void OpenUIShop() {
        this.pm.OpenPanel<UIShop>("UIShop", "Prefab/UI/UIShop", OpenPanelType.Open_NotDisable);
    }

    public void OpenUIMusic() {
        this.pm.OpenPanel<UIMusic>("UIMusic", "Prefab/UI/UIMusic", OpenPanelType.Open_NotDisable);
    }
    /// <summary>
    /// itemNum and the two arrays go unchanged to the tip panel's initAwardTip once the panel is
    /// open.
    /// </summary>
    public void OpenUIAwardTip(int itemNum, Sprite[] ItemSprite, int[] ItemNum)
    {
        UIAwardTip awardTip = this.pm.OpenPanel<UIAwardTip>("UIAwardTip", "Prefab/UI/UIAwardTip", OpenPanelType.Open_NotDisable);
        awardTip.initAwardTip(itemNum, ItemSprite, ItemNum);
    }

    public void OpenLevelSelect() {
        this.pm.OpenPanel<UILevelSelect>("UILevelSelect", "Prefab/UI/UILevelSelect", OpenPanelType.Open_Mul);
    }

    public void OpenUIOperation() {
        this.pm.OpenPanel<UIOperation>("UIOperation", "Prefab/UI/UIOperation", OpenPanelType.Open_NotDisable);
    }
    /// <summary>
    /// Opens the review panel only when the SDK reports that a review should be shown; otherwise
    /// nothing happens.
    /// </summary>
    public void OpenUIEvaluatePanel()
    {
        if (SDKSupervisorDemo._ins.IsShowReview())
        {
            this.pm.OpenPanel<UIEvaluatePanel>("UIEvaluatePanel", "Prefab/UI/UIEvaluatePanel", OpenPanelType.Open_NotDisable);
        }
    }
}
