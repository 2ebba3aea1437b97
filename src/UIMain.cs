/*
 * Runs the main menu: Awake finds and wires the bottom-bar buttons, Start turns music on and
 * slides the bars in, and the navigation handlers open the battle, level select, shop or operation
 * panels. Guarded handlers check mapRoot.isLoadingFinish and the shared mGameData.isAlreadyPress
 * flag, set the flag, and clear it in a callback scheduled mGameData.speed seconds later, so
 * clicks during that window are ignored. A daily gift compares a GMT date from the web request
 * monitor with mGameData.GiftTime, and its buttons grant props through GetReward. The music toggle
 * mirrors UIMusic through CurrentMusicState and InitMusic.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 该类实现游戏主界面的逻辑功能
/// </summary>
public class UIMain : BaseView
{
    private Button startButton;             // 开始游戏按钮
    private Button levelSelectButton;       // 关卡选择按钮
    private Button shopButton;              // 商店按钮
    private Button musicButton;             // 音乐播放按钮
    private Button operationButton;         // 进入操作按钮
    private GameObject musicImage;          // 音乐图片
    private HCTweenRectTranPosition TopBox;
    private HCTweenRectTranPosition BottomBox;

    /// <summary>
    /// Gift panel tween, started one second after the gift panel is shown.
    /// </summary>
    public HCTweenRectTranPosition GiftHtc;

    public Button vedioButton;	            // 视频广告按钮
    public Image vedioImage;
    public Image vedioADSImage;
    public GameObject giftGameBbj;          // 礼物按钮
    public Button giftOkButton;	            // 领取礼物"GET IT"
    public Button giftDoubleButton;	        // 双倍领取
    /// <summary>
    /// GetReward reads indices 0 to 2, so three sprites are needed when lives are granted.
    /// </summary>
    public Sprite[] propSprite;
    public Text[] propText;                 // 道具数量

    /// <summary>
    /// Set when the shop opens; UIMusic reads it to pick how back-home leaves, and clears it.
    /// </summary>
    public bool isInShop;                   // 是否在商店里

    /// <summary>
    /// Filled by SplitTime from the fetched GMT string; year, month and day form the gift date key.
    /// </summary>
    public int year;                        // GMT时间年
    public int mouth;                       // GMT时间月
    public int day;                         // GMT时间日
    public int hour;                        // GMT时间时
    public int min;                         // GMT时间分
    public int sec;                         // GMT时间秒

    /// <summary>
    /// 进入UIMain时调用
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();
        // GetlineTime clears aldreadySign in its callback when the fetched day differs from
        // GiftTime; the check below reads the flag as it is at this point.
        GetlineTime();
        if (!mGameData.aldreadySign)
        {
            // Flag cleared: show the gift panel, mark it signed, start its tween after 1 s, hide
            // the video button 0.7 s after that, then save.
            giftGameBbj.SetActive(true);
            mGameData.aldreadySign = true;
            GameController._instance.mLogicScheduler.Schedule(() =>
            {
                GiftHtc.PlayForward();
                GameController._instance.mLogicScheduler.Schedule(() =>
                {
                    vedioButton.gameObject.SetActive(false);
                }, 0.7f);
            }, 1f);
            DataManager.SavePlayerData();
        }
    }

    private void Awake()
    {
        startButton = transform.Find("BottomBox/StartButton").GetComponent<Button>();
        levelSelectButton = transform.Find("BottomBox/LevelSelectButton").GetComponent<Button>();
        shopButton = transform.Find("BottomBox/Shop").GetComponent<Button>();
        musicButton = transform.Find("BottomBox/Music").GetComponent<Button>();
        operationButton = transform.Find("BottomBox/Star").GetComponent<Button>();
        musicImage = musicButton.transform.Find("Close").gameObject;
        // vedioButton is set in the Inspector and must be assigned before Awake; the Image found
        // is the first on the button or its children.
        vedioADSImage = vedioButton.gameObject.GetComponentInChildren<Image>();

        startButton.onClick.AddListener(OnStartButtonClick);
        levelSelectButton.onClick.AddListener(OnLevelSelectButtonClick);
        shopButton.onClick.AddListener(OnShopButtonClick);
        musicButton.onClick.AddListener(OnMusicButtonClick);
        operationButton.onClick.AddListener(OnOperationButtonClick);
        TopBox = transform.Find("TopBox").GetComponent<HCTweenRectTranPosition>();
        BottomBox = transform.Find("BottomBox").GetComponent<HCTweenRectTranPosition>();
        vedioButton.onClick.AddListener(OnVedioButtonClick);
        giftOkButton.onClick.AddListener(OnOkButtonClick);
        giftDoubleButton.onClick.AddListener(OnDoubleButtonClick);
    }

    private void Start()
    {
        //音乐声
        musicImage.SetActive(true);
        // An active Close image pairs with PlayOrStopSoundAudio(0) here and in the toggle, and
        // CurrentMusicState treats it as playing.
        SoundManager.Instance.PlayOrStopSoundAudio(0);
        OnHCTweenForMain(1);
        SoundManager.Instance.PlayChangePanelAudio("shcklnch");
        // Fetches the GMT date for the daily gift check.
        CaculateTime();
    }

    /// <summary>
    /// 看视频广告按钮
    /// </summary>
    private void OnVedioButtonClick()
    {
        if (!GameController._instance.mapRoot.isLoadingFinish)
            return;
        if (mGameData.isAlreadyPress)
            return;
        CommonWorkFlow.SDKManager.SDKSupervisor.GADesignEvent(-1, "MainMenu_FreeGift");
        mGameData.isAlreadyPress = true;
        // The button stays disabled until the ad's callback or the no-ad branch re-enables it.
        vedioButton.interactable = false;
        GameController._instance.mLogicScheduler.Schedule(() =>
        {
            // An ad is shown only if one is ready and none is playing; the reward and re-enabling
            // happen in the callback passed to ShowADS.
            if (SDKSupervisorDemo._ins.HasVideoADS && SDKSupervisorDemo._ins.ADSPlaying == false)
                SDKSupervisorDemo._ins.ShowADS(2, 0, () =>
                {
                    // isThree false grants one of each prop and no lives, through GetReward(1, 1,
                    // 0).
                    GetRewardAfterVadio(false); vedioButton.interactable = true;
                });
            else
                vedioButton.interactable = true;

            // The press flag is cleared right after the ad is requested, not when it finishes.
            mGameData.isAlreadyPress = false;
        }, mGameData.speed);
    }

    /// <summary>
    /// 点击礼品界面的ok按钮
    /// </summary>
    private void OnOkButtonClick()
    {
        if (!GameController._instance.mapRoot.isLoadingFinish)
            return;

        if (mGameData.isAlreadyPress)
            return;

        mGameData.isAlreadyPress = true;
        GameController._instance.mLogicScheduler.Schedule(() =>
        {
            // Hides the gift panel, then grants the standard sign-in reward: index 1 gives 2 of
            // each prop.
            giftGameBbj.SetActive(false);
            mGameData.isAlreadyPress = false;
            GetRewardAfterSignIn();
        }, mGameData.speed);
    }

    //礼物双倍领取
    private void OnDoubleButtonClick()
    {
        if (!GameController._instance.mapRoot.isLoadingFinish)
            return;

        if (mGameData.isAlreadyPress)
            return;
        CommonWorkFlow.SDKManager.SDKSupervisor.GADesignEvent(-1, "MainMenu_DoubleSignIn");
        mGameData.isAlreadyPress = true;
        GameController._instance.mLogicScheduler.Schedule(() =>
        {
            // The panel closes only when an ad is shown; without one it stays open so Ok can still
            // be pressed.
            if (SDKSupervisorDemo._ins.HasVideoADS && SDKSupervisorDemo._ins.ADSPlaying == false)
            {
                SDKSupervisorDemo._ins.ShowADS(2, 0, () =>
                {
                    // index 2 doubles the reward to GetReward(4, 4, 0).
                    GetRewardAfterSignIn(2);
                });

                giftGameBbj.SetActive(false);
            }
            mGameData.isAlreadyPress = false;
        }, mGameData.speed);
    }

    /// <summary>
    /// 执行主界面的缓好滑动动画
    /// </summary>
    public void OnHCTweenForMain(int index)
    {
        // Both bars jump to their Form positions before playing, so the slide-in restarts on every
        // entry.
        TopBox.transform.position = TopBox.Form;
        BottomBox.transform.position = BottomBox.Form;
        TopBox.PlayForward();
        BottomBox.PlayForward();
    }

    /// <summary>
    /// 开始游戏按钮的点击方法
    /// </summary>
    private void OnStartButtonClick()
    {
        // 在游戏主界面切换出去时结束
        GameController._instance.mLogicScheduler.UnSchedule("LoopAdsButtonState");

        // The ad loop is stopped before these guards, so even a rejected click ends it.
        if (!GameController._instance.mapRoot.isLoadingFinish)
            return;

        if (mGameData.isAlreadyPress)
            return;

        mGameData.isAlreadyPress = true;
        GameController._instance.mLogicScheduler.Schedule(() =>
        {
            SoundManager.Instance.PlayClickButtonAudio();

            //开启音乐界面
            GameController._instance.OpenUIMusic();
            //关闭当前页面
            GameController._instance.pm.CloseCurrentPanel();
            //切换到背景地图
            GameController._instance.mapRoot.ShowAndHide(0);
            //开启战斗界面
            GameController._instance.OpenUIBattle();
            //初始化音乐界面的显示状态
            PanelManager.instance.uIMusic.InitMusic();

            // MaxLevel is clamped to the last index of LevelDBPlist: with 50 entries, a MaxLevel
            // of 49 or more becomes 49.
            if (mGameData.MaxLevel >= GameController._instance.mapRoot.levelBuilder.LevelDBPlist.Count - 1)
            {
                mGameData.MaxLevel = GameController._instance.mapRoot.levelBuilder.LevelDBPlist.Count - 1;
            }
            mGameData.currentLevel = mGameData.MaxLevel;
            // currentLevel takes MaxLevel itself, while OnInitLevelData receives MaxLevel + 1.
            GameController._instance.mapRoot.levelBuilder.OnInitLevelData(mGameData.MaxLevel + 1);
            // The switch to LevelBattle waits another 0.2 s after the panels change.
            GameController._instance.mLogicScheduler.Schedule(() =>
            {
                mGameData.mGameModel = GameModel.LevelBattle;
            }, 0.2f);
            mGameData.isAlreadyPress = false;
        }, mGameData.speed);
    }

    /// <summary>
    /// 关卡选择按钮的点击方法
    /// </summary>
    private void OnLevelSelectButtonClick()
    {
        // 在游戏主界面切换出去时结束
        GameController._instance.mLogicScheduler.UnSchedule("LoopAdsButtonState");

        if (!GameController._instance.mapRoot.isLoadingFinish)
            return;

        if (mGameData.isAlreadyPress)
            return;

        mGameData.isAlreadyPress = true;
        GameController._instance.mLogicScheduler.Schedule(() =>
        {
            // Level select opens before UpdateLevelSelect refreshes its locks, and HCTMoving runs
            // last, rebuilding the row list after the map switch.
            SoundManager.Instance.PlayChangePanelAudio("shcklnch");
            SoundManager.Instance.PlayClickButtonAudio();
            //开启关卡选择界面
            GameController._instance.OpenLevelSelect();
            //刷新关卡选择界面
            PanelManager.instance.uILevelSelect.UpdateLevelSelect();
            //开启音乐界面
            GameController._instance.OpenUIMusic();
            PanelManager.instance.uIMusic.OnHCTweenForMusic(1);
            //初始化音乐界面的显示状态
            PanelManager.instance.uIMusic.InitMusic();
            //切换到背景地图
            GameController._instance.mapRoot.ShowAndHide(0);
            //开启关卡选择动画
            PanelManager.instance.uILevelSelect.HCTMoving();
            mGameData.isAlreadyPress = false;
        }, mGameData.speed);
    }

    /// <summary>
    /// 商店按钮的点击方法
    /// </summary>
    private void OnShopButtonClick()
    {
        // 在游戏主界面切换出去时结束
        GameController._instance.mLogicScheduler.UnSchedule("LoopAdsButtonState");

        if (!GameController._instance.mapRoot.isLoadingFinish)
            return;

        if (mGameData.isAlreadyPress)
            return;

        mGameData.isAlreadyPress = true;
        GameController._instance.mLogicScheduler.Schedule(() =>
        {
            SoundManager.Instance.PlayChangePanelAudio("shcklnch");
            SoundManager.Instance.PlayClickButtonAudio();

            // InitButton runs before LoopAdsButtonState starts the loop that the other handlers
            // stop through the key LoopAdsButtonState.
            GameController._instance.OpenUIShop();
            PanelManager.instance.uIShop.InitButton();
            PanelManager.instance.uIShop.LoopAdsButtonState();
            // UIMusic's back button reads this to return here from the shop.
            isInShop = true;
            GameController._instance.OpenUIMusic();
            PanelManager.instance.uIMusic.OnHCTweenForMusic(1);
            PanelManager.instance.uIMusic.InitMusic();
            // Cleared until the map switch calls back, so every handler that checks
            // isLoadingFinish ignores clicks meanwhile.
            GameController._instance.mapRoot.isLoadingFinish = false;
            GameController._instance.mapRoot.ShowAndHide(0, () =>
            {
                GameController._instance.mapRoot.isLoadingFinish = true;
            });
            mGameData.isAlreadyPress = false;
        }, mGameData.speed);
    }

    /// <summary>
    /// 音乐按钮点击方法
    /// </summary>
    private void OnMusicButtonClick()
    {   // 判断是否在播放状态
        // The toggle checks only the loading flag, not isAlreadyPress, so it reacts at once.
        if (!GameController._instance.mapRoot.isLoadingFinish)
            return;
        SoundManager.Instance.PlayClickButtonAudio();

        // Inactive image: activate it and call PlayOrStopSoundAudio(0); active: deactivate it and
        // call 1.
        if (!musicImage.activeSelf)
        {
            musicImage.SetActive(true);
            SoundManager.Instance.PlayOrStopSoundAudio(0);
        }
        else
        {
            musicImage.SetActive(false);
            SoundManager.Instance.PlayOrStopSoundAudio(1);
        }
    }

    /// <summary>
    /// 操作按钮点击方法
    /// </summary>
    private void OnOperationButtonClick()
    {
        // No isLoadingFinish check here, unlike the navigation buttons.
        if (mGameData.isAlreadyPress)
            return;
        mGameData.isAlreadyPress = true;
        GameController._instance.mLogicScheduler.Schedule(() =>
        {
            //开启操作界面
            GameController._instance.OpenUIOperation();
            //刷新下操作文本的显示状态
            PanelManager.instance.uIOperation.initOperation();
            //执行操作界面动画
            PanelManager.instance.uIOperation.OnHCTForOperation();
            mGameData.isAlreadyPress = false;
        }, mGameData.speed);
    }

    /// <summary>
    /// 当前音乐是不是在播放状态
    /// </summary>
    public bool CurrentMusicState()
    {
        if (musicImage.activeSelf)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 初始化音乐显示状态
    /// </summary>
    public void InitMusic()
    {
        // Copies UIMusic's state so both panels show the same image.
        bool isPlayState = PanelManager.instance.uIMusic.CurrentMusicState();
        if (isPlayState)
        {
            musicImage.SetActive(true);
        }
        else
        {
            musicImage.SetActive(false);
        }
    }

    /// <summary>
    /// 显示单个奖励的提示
    /// </summary>
    public void OnOneAwardTips(int itemNum, Sprite ItemSprite, int ItemNum)
    {
        // Wraps one sprite and one amount into arrays; itemNum is passed through as the tip's
        // first argument.
        Sprite[] sprites = { ItemSprite };
        int[] amounts = { ItemNum };
        GameController._instance.OpenUIAwardTip(itemNum, sprites, amounts);
    }

    public void OnTwoAwardTips(int itemNum, Sprite[] mSprite, int[] tempInt)
    {
        // Stops the shop's ad loop before the award tip opens.
        GameController._instance.mLogicScheduler.UnSchedule("LoopAdsButtonState");
        GameController._instance.OpenUIAwardTip(itemNum, mSprite, tempInt);
    }

    //视频广告奖励(一个自动，一个炸弹)
    public void GetRewardAfterVadio(bool isThree = true)
    {
        // isThree true adds 4 lives on top of one of each prop; false grants props only.
        if (isThree)
            GetReward(1, 1, 4);
        else
            GetReward(1, 1, 0);
    }

    /// <summary>
    /// 领取礼包的奖励
    /// </summary>
    public void GetRewardAfterSignIn(int index = 1)
    {
        // index 1 gives 2 of each prop, index 2 gives 4.
        GetReward(2 * index, 2 * index, 0);
    }

    private void GetReward(int ItemNum, int ItemNum2, int ItemNum3)
    {
        // ItemNum goes to Scattering and ItemNum2 to Clone.
        DataManager.AddPropNum((int)ProportFormPool.Scattering, ItemNum);//自动消除帮助
        DataManager.AddPropNum((int)ProportFormPool.Clone, ItemNum2);//炸弹道具
        // A non-zero third amount is added to currentLives and shown as a third tip entry; zero
        // shows two entries.
        if (ItemNum3 != 0)
        {
            mGameData.currentLives += ItemNum3;
            OnTwoAwardTips(3, new Sprite[] { propSprite[0], propSprite[1], propSprite[2] }, new int[] { ItemNum, ItemNum2, ItemNum3 });
        }
        else
        {
            OnTwoAwardTips(2, new Sprite[] { propSprite[0], propSprite[1] }, new int[] { ItemNum, ItemNum2 });
        }
    }

    /// <summary>
    /// 计算本地和网络的间隔时间
    /// </summary>
    public void CaculateTime()
    {
        LoadReques();
    }

    /// <summary>
    /// 获取GMT时间
    /// </summary>
    private void LoadReques()
    {
        // The date arrives in a callback; year, month and day are joined with '/' without zero
        // padding and compared as text with GiftTime.
        GameController._instance._webRequestMonitor.GetGMTUniversalTime(null, (dateStr) =>
        {
            SplitTime(dateStr);
            // 和本地值得间隔时间
            string currentTime = year + "/" + mouth + "/" + day;

            // A new day shows the gift panel, marks it signed and stores the date.
            if (currentTime != mGameData.GiftTime)
            {
                giftGameBbj.SetActive(true);
                mGameData.aldreadySign = true;
                mGameData.GiftTime = currentTime;
                GameController._instance.mLogicScheduler.Schedule(() =>
                {
                    GiftHtc.PlayForward();
                    GameController._instance.mLogicScheduler.Schedule(() =>
                    {
                        vedioButton.gameObject.SetActive(false);
                    }, 0.7f);
                }, 1f);
            }
            // Saved even when the date matches.
            DataManager.SavePlayerData();
        }, null);
    }

    /// <summary>
    /// Same fetch as LoadReques, but on a new day it only clears aldreadySign and stores the date,
    /// leaving OnEnter to show the panel.
    /// </summary>
    private void GetlineTime()
    {
        GameController._instance._webRequestMonitor.GetGMTUniversalTime(null, (dateStr) =>
        {
            SplitTime(dateStr);
            // 和本地值得间隔时间
            string currentTime = year + "/" + mouth + "/" + day;

            if (currentTime != mGameData.GiftTime)
            {
                mGameData.aldreadySign = false;
                mGameData.GiftTime = currentTime;
            }
        }, null);
    }

    /// <summary>
    /// 把GMT字符串截取
    /// </summary>
    private void SplitTime(string dateTime)
    {
        // Expects at least six '/'-separated integers in the order year, month, day, hour, minute,
        // second; int.Parse throws on non-numeric text, and fewer parts throw
        // IndexOutOfRangeException.
        string[] str_temp = dateTime.Split('/');
        year = int.Parse(str_temp[0]);
        mouth = int.Parse(str_temp[1]);
        day = int.Parse(str_temp[2]);
        hour = int.Parse(str_temp[3]);
        min = int.Parse(str_temp[4]);
        sec = int.Parse(str_temp[5]);
    }

    /// <summary>
    /// 计算GMT时间
    /// </summary>
    public string CaculateGMTTime()
    {
        // Needs SplitTime to have filled the fields; a zero month or day, as before any fetch,
        // makes the DateTime constructor throw ArgumentOutOfRangeException.
        System.DateTime currentTime = new System.DateTime(year, mouth, day, hour, min, sec, System.DateTimeKind.Utc);
        string gmtTime = ToGMTString(currentTime);
        return gmtTime;
    }

    public static string ToGMTString(System.DateTime dt)
    {
        // With a Utc kind, ToUniversalTime leaves the value unchanged; ToString then formats it in
        // the current culture.
        return dt.ToUniversalTime().ToString();
    }
}
