/*
 * Runs the end-of-level screen. ShowSuccessPanel or ShowFailPanel records the outcome in
 * successOrFail, shows the matching panel and starts LoopAdsButtonState, which re-arms itself on
 * the scheduler until something unschedules it. Each button handler is guarded by the shared
 * mGameData.isAlreadyPress flag, defers its work by mGameData.speed, and clears the flag when that
 * work is done. Next, retry and the reward button all end in AgainInit, which hides the panels and
 * calls Again, where isNext decides between replaying the current level and loading the next one.
 * BackHomeInit leaves for the main menu instead.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CommonWorkFlow;

public class UISettelment : BaseView {

    private GameObject successPanel;
    private GameObject failPanel;
    private Button nextButton;
    private Button failAgainButton;
    private Text failTitleText;
    private Text successTitleText;
    public GameObject successBG;
    public GameObject failBG;
    /// <summary>
    /// Set only by the Next button and read in Again: true means advance a level instead of
    /// replaying, and Again resets it.
    /// </summary>
    private bool isNext;
    public GameObject victoryEffect;
    private GameObject victoryTitle;
    /// <summary>
    /// Toggled by each Next click once MaxLevel exceeds 5, so an ad is attempted only on every
    /// other click.
    /// </summary>
    private bool isCanShowADS=true;
    public Button propRewardButton;    
    public Image vedioImage;
    public Image[] propRewardImages;
    public Text[] propRewardText;

    private int evaluateCount;
    /// <summary>
    /// Becomes 1 in ShowSuccessPanel and 0 in ShowFailPanel. It starts at 0, so before either panel
    /// is shown the handlers log the fail-side events.
    /// </summary>
    private int successOrFail;

    private void Awake() {
        // GetComponentsInChildren also returns components on the button itself, so its own Image,
        // if it has one, is greyed along with the children.
        propRewardImages = propRewardButton.GetComponentsInChildren<Image>();
        propRewardText = propRewardButton.GetComponentsInChildren<Text>();
        successPanel = transform.Find("Parent/SuccessPanel").gameObject;
        failPanel = transform.Find("Parent/FailPanel").gameObject;      
        nextButton = successPanel.transform.Find("NextButton").GetComponent<Button>();
        failAgainButton = failPanel.transform.Find("AgainButton").GetComponent<Button>();
        failTitleText = failPanel.transform.Find("Title").GetComponent<Text>();
        successTitleText = successPanel.transform.Find("Title").GetComponent<Text>();
        victoryTitle= successPanel.transform.Find("ImageTitle").gameObject;
        nextButton.onClick.AddListener(OnNextButtonClick);
        failAgainButton.onClick.AddListener(OnFailAgainButtonClick);
        
        propRewardButton.onClick.AddListener(() =>
        {
            // While a video ad plays, the flag stays set until the ad callback clears it, or is
            // cleared at once when no ad can be shown, so repeated taps are ignored in the
            // meantime.
            if (mGameData.isAlreadyPress) return;
            mGameData.isAlreadyPress = true;
            GameController._instance.mLogicScheduler.Schedule(() => {
                if (successOrFail == 1)
                {
                    CommonWorkFlow.SDKManager.SDKSupervisor.GADesignEvent(15, "GamingAfter15_LevelFinsh", "Click_FreeProp");
                }
                else if (successOrFail == 0)
                {
                    CommonWorkFlow.SDKManager.SDKSupervisor.GADesignEvent(15, "GamingAfter15_Lose", "Click_FreeProp");
                }

                // Stops the availability polling so it cannot re-enable the button during or after
                // the ad.
                GameController._instance.mLogicScheduler.UnSchedule("LoopAdsButtonState");
                if (SDKSupervisorDemo._ins.HasVideoADS&&!SDKSupervisorDemo._ins.ADSPlaying)
                {
                    SDKSupervisorDemo._ins.ShowADS(2, 0, () =>
                    {
                        SoundManager.Instance.StopFireworksAudio();
                        SoundManager.Instance.PlayClickButtonAudio();
                        // isNext is false here, so AgainInit replays the current level before the
                        // reward is granted.
                        AgainInit();
                        PanelManager.instance.uiMain.GetRewardAfterVadio(true);
                        PanelManager.instance.uIBattle.UpdateButtonText();
                        mGameData.isAlreadyPress = false;
                        propRewardButton.interactable = false;
                        propRewardButton.gameObject.SetActive(false);
                    });
                }
                else
                {
                    mGameData.isAlreadyPress = false;
                }
            }, mGameData.speed);

        });
        // Both panels start hidden; ShowSuccessPanel or ShowFailPanel reveals one of them.
        successPanel.SetActive(false);
        failPanel.SetActive(false);
    }

    private void GetPropImage() {
    }

    private void OnNextButtonClick() {
        if (mGameData.isAlreadyPress)
            return;
        CommonWorkFlow.SDKManager.SDKSupervisor.GADesignEvent(15, "GamingAfter15_LevelFinsh", "Click_Next");
        mGameData.isAlreadyPress = true;
        GameController._instance.mLogicScheduler.Schedule(() => {
            GameController._instance.mLogicScheduler.UnSchedule("LoopAdsButtonState");
            // Trace with MaxLevel 6: the first Next click finds isCanShowADS true, sets it false
            // and tries an ad; the second click finds it false and only sets it back to true; the
            // third click tries again.
            if (mGameData.MaxLevel > 5)
            {
                if (isCanShowADS)
                {
                    if (CommonWorkFlow.SDKManager.SDKSupervisor.isTest())
                    {
                        Debug.LogError("can show ADS,next click is false");
                    }
                    isCanShowADS = false;
                    if (CommonWorkFlow.SDKManager.SDKSupervisor.isTest())
                    {
                        Debug.LogError("hasScreenADS = " + SDKSupervisorDemo._ins.HasScreenADS + "....adsPlaying = " + SDKSupervisorDemo._ins.ADSPlaying);
                    }
                    if (SDKSupervisorDemo._ins.HasScreenADS && !SDKSupervisorDemo._ins.ADSPlaying)
                    {
                        SDKSupervisorDemo._ins.ShowADS(1, 0);
                    }

                }
                else
                {
                    if (CommonWorkFlow.SDKManager.SDKSupervisor.isTest())
                    {
                        Debug.LogError("now the bool is false,next click is true");
                    }
                    isCanShowADS = true;
                }
            }
            SoundManager.Instance.StopFireworksAudio();
            SoundManager.Instance.PlayClickButtonAudio();
            // Must be set before AgainInit, because Again reads it to choose loading the next
            // level over replaying.
            isNext = true;
            AgainInit();
            propRewardButton.gameObject.SetActive(false);
            mGameData.isAlreadyPress = false;
        }, mGameData.speed);
    }

    private void OnFailAgainButtonClick() {
        if (mGameData.isAlreadyPress)
            return;
        mGameData.isAlreadyPress = true;
        GameController._instance.mLogicScheduler.Schedule(() => {
            GameController._instance.mLogicScheduler.UnSchedule("LoopAdsButtonState");
            // Retrying after a loss only tries an ad once MaxLevel is above 11, a higher threshold
            // than the Next button's 5.
            if (mGameData.MaxLevel > 11&& SDKSupervisorDemo._ins.HasScreenADS&&!SDKSupervisorDemo._ins.ADSPlaying) {
                SDKSupervisorDemo._ins.ShowADS(1, 0);
            }
            SoundManager.Instance.StopFireworksAudio();
            SoundManager.Instance.PlayClickButtonAudio();
            AgainInit();
            propRewardButton.gameObject.SetActive(false);
            mGameData.isAlreadyPress = false;
        }, mGameData.speed);
    }

    public void ShowSuccessPanel() {//关卡成功
        // Starts the polling loop that keeps the reward button's look and interactability matching
        // ad availability.
        LoopAdsButtonState();
        successOrFail = 1;
        // The prop reward button is offered only after a loss; success hides it.
        propRewardButton.gameObject.SetActive(false);

        SoundManager.Instance.OpenFireAudio();
        victoryEffect.SetActive(true);//烟雾
        SoundManager.Instance.StopBrickAudio();//禁止砖块
        mGameData.currentSquareCount = 0;//当前砖块数赋值为0
        SoundManager.Instance.Playfireworks1Audio();
        // Plays the fireworks sound a second time after a fixed 4.257 delay.
        GameController._instance.mLogicScheduler.Schedule(() => {
            SoundManager.Instance.Playfireworks1Audio();
        }, 4.257f);
        
        // MaxLevel grows only when currentLevel is at or beyond it. For example, MaxLevel 3 with
        // currentLevel 3 gives 4, while replaying level 1 leaves it at 3.
        if (mGameData.MaxLevel <= mGameData.currentLevel) {
            mGameData.MaxLevel++;
        }
        // currentLevel is a zero-based index into LevelDBPlist. With 50 levels, finishing index 48
        // unlocks item 49, while finishing index 49 unlocks nothing.
        if (mGameData.currentLevel < GameController._instance.mapRoot.levelBuilder.LevelDBPlist.Count - 1)
            //当前关卡数小于总关卡数
            DataManager._LevelItems[mGameData.currentLevel + 1].islock = false;

        // Checked after MaxLevel may have been raised, so the win that lifts it to 11 already
        // counts.
        if (mGameData.MaxLevel >= 11)
        {
            SDKSupervisorDemo._ins.UnlockForADS("0");
        }


        JudgeEvaluate();
        // Saved after the MaxLevel and unlock changes above, so both are written.
        DataManager.SavePlayerData();
        DataManager.SaveSuccessStars();
        successPanel.SetActive(true);//展示赢的面板
        successBG.SetActive(true);
        successTitleText.text = (mGameData.currentLevel + 1) + "";//变化成当前关键数字
        // Displayed level 99 keeps x at -137; level 100 and above moves the title left to -193 for
        // three-digit numbers.
        if (mGameData.currentLevel + 1 <= 99) {
            victoryTitle.transform.localPosition = new Vector3(-137f, 532f, 0f);
        } else {
            victoryTitle.transform.localPosition = new Vector3(-193f, 532f, 0);
        }
        Umeng.GA.FinishLevel("Level-" + (mGameData.currentLevel + 1));
    }

    private void JudgeEvaluate()
    {
        // The review prompt is considered only while aldreadyAccess is false, only on level
        // indices 4 and 14 (shown as levels 5 and 15), and only when IsShowReview returns true.
        if (!mGameData.aldreadyAccess)
        {
            if (mGameData.currentLevel == 4 || mGameData.currentLevel == 14)
            {
                if (SDKSupervisorDemo._ins.IsShowReview())
                {
                    GameController._instance.OpenUIEvaluatePanel();
                }
            }
        }
    }



    public void ShowFailPanel() {//关卡失败
        LoopAdsButtonState();
        successOrFail = 0;
        propRewardButton.gameObject.SetActive(true);
        
        SoundManager.Instance.OpenFireAudio();
        SoundManager.Instance.PlayLostAudio();
        SoundManager.Instance.StopBrickAudio();
        failPanel.SetActive(true);
        failBG.SetActive(true);
        mGameData.currentSquareCount = 0;
        // The failed attempt resets lives to 1 for the retry.
        mGameData.currentLives = 1;
        failTitleText.text = (mGameData.currentLevel + 1) + "";
        Umeng.GA.FailLevel("Level-" + (mGameData.currentLevel + 1));
    }

    /// <summary>
    /// Hides both panels and backgrounds and stops the polling loop; every replay or advance path
    /// passes through here.
    /// </summary>
    private void AgainInit() {
        Again();
        successPanel.SetActive(false);
        failPanel.SetActive(false);
        failBG.SetActive(false);
        successBG.SetActive(false);
        GameController._instance.mLogicScheduler.UnSchedule("LoopAdsButtonState");
    }

    private void Again() {
        if (successOrFail == 0)
            CommonWorkFlow.SDKManager.SDKSupervisor.GADesignEvent(15, "GamingAfter15_Lose", "Click_Restart");
        GameController._instance.pm.CloseCurrentPanel();
        GameController._instance.OpenUIBattle();
        // Replay path: the gun is reset and the map reinitialised immediately.
        if (isNext == false) {
            GameController._instance.mapRoot.shootGun.ReSetGun();
            mGameData.mGameModel = GameModel.UILevel;
            GameController._instance.mapRoot.AgainInit();
        } else {
            GameController._instance.mapRoot.shootGun.ReSetGun();
            // Advance path: the level changes run in the ShowAndHide callback, but isNext is
            // cleared right after the call rather than inside the callback.
            GameController._instance.mapRoot.ShowAndHide(0, () => {
                mGameData.mGameModel = GameModel.UILevel;
                DataManager.LoadLevelStarInfo();
                GameController._instance.mapRoot.CurrentSequence = 0;
                mGameData.currentLives = 1;
                GameController._instance.mapRoot.shootGun.MovingColliderTrans.gameObject.SetActive(false);
                mGameData.currentLevel++;
                // Clamps to the last index, so finishing the final level reloads it instead of
                // running past the list.
                if (mGameData.currentLevel > GameController._instance.mapRoot.levelBuilder.LevelDBPlist.Count - 1)
                    mGameData.currentLevel = GameController._instance.mapRoot.levelBuilder.LevelDBPlist.Count - 1;
                // Passes currentLevel + 1, the same number shown in the panel titles.
                GameController._instance.mapRoot.levelBuilder.OnInitLevelData(mGameData.currentLevel + 1);
            });
            isNext = false;
        }
        victoryEffect.SetActive(false);//烟雾隐藏
        // For 0.2 after a restart the game stays in UILevel; only then does it switch to
        // LevelBattle.
        GameController._instance.mLogicScheduler.Schedule(() => {
            mGameData.mGameModel = GameModel.LevelBattle;
        }, 0.2f);
    }

    public void BackHomeInit() {
        GameController._instance.mLogicScheduler.UnSchedule("LoopAdsButtonState");
        // Logs the main-menu click under the outcome recorded by the last panel shown.
        if (successOrFail == 1)
        {
            CommonWorkFlow.SDKManager.SDKSupervisor.GADesignEvent(15, "GamingAfter15_LevelFinsh", "Click_MainMenu");
        }
        else if (successOrFail == 0)
        {
            CommonWorkFlow.SDKManager.SDKSupervisor.GADesignEvent(15, "GamingAfter15_Lose", "Click_MainMenu");
        }
        // Uses the same rule as the fail retry: an ad is tried only when MaxLevel is above 11.
        if (mGameData.MaxLevel > 11&& SDKSupervisorDemo._ins.HasScreenADS&&!SDKSupervisorDemo._ins.ADSPlaying) {
            SDKSupervisorDemo._ins.ShowADS(1, 0);
        }
        propRewardButton.gameObject.SetActive(false);
        SoundManager.Instance.PlayClickButtonAudio();
        SoundManager.Instance.StopFireworksAudio();
        mGameData.OnBattle = false;
        // CloseCurrentPanel is called twice, so two panels are closed before the main menu opens.
        GameController._instance.pm.CloseCurrentPanel();//关闭胜利界面和失败界面
        GameController._instance.pm.CloseCurrentPanel();
        GameController._instance.OpenUIMain();//打开主界面
        PanelManager.instance.uiMain.OnHCTweenForMain(1);//主界面HCT动画
        GameController._instance.mapRoot.GoHomeInit();
        mGameData.mGameModel = GameModel.UILevel;
        successPanel.SetActive(false);
        failPanel.SetActive(false);
        victoryEffect.SetActive(false);//烟雾隐藏
        failBG.SetActive(false);
        successBG.SetActive(false);
    }

    public void OnHCTweenForSuccess(int index) {
    }

    public void OnHCTweenForFail(int index) {
    }

    /// <summary>
    /// Polls ad availability. With no video ad, it disables the reward button and enables the
    /// IMAGE_GREY_ON keyword on every collected Image and Text material; once an ad is available,
    /// it reverses both.
    /// </summary>
    public void LoopAdsButtonState()
    {
        if (SDKSupervisorDemo._ins.HasVideoADS)
        {
            propRewardButton.interactable = true;
            for (int i = 0; i < propRewardImages.Length; i++)
            {
                propRewardImages[i].material.DisableKeyword("IMAGE_GREY_ON");
            }
            for (int i = 0; i < propRewardText.Length; i++)
            {
                propRewardText[i].material.DisableKeyword("IMAGE_GREY_ON");
            }
        }
        else
        {
            propRewardButton.interactable = false;
            for (int i = 0; i < propRewardImages.Length; i++)
            {
                propRewardImages[i].material.EnableKeyword("IMAGE_GREY_ON");
            }
            for (int i = 0; i < propRewardText.Length; i++)
            {
                propRewardText[i].material.EnableKeyword("IMAGE_GREY_ON");
            }
        }
        // Re-arms itself under the key "LoopAdsButtonState" with a delay of 1, so it keeps polling
        // until AgainInit, BackHomeInit or a button handler unschedules that key.
        GameController._instance.mLogicScheduler.Schedule(LoopAdsButtonState, 1, "LoopAdsButtonState");
    }
}
