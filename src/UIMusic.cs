/*
 * Runs the music bar opened alongside the battle, level select and shop panels: a music toggle
 * kept in step with UIMain, an operation button and a back-home button. Back-home is guarded by
 * mapRoot.isLoadingFinish and the shared isAlreadyPress flag, and acts after mGameData.speed
 * seconds. From the shop in UILevel mode it returns to the main menu; otherwise Result decides by
 * the game model.
 */
using DG.Tweening;
using DG.Tweening.Core.Easing;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 该类实现游戏中音乐界面的逻辑处理
/// </summary>
public class UIMusic : BaseView
{
    private Button backHomeButton;          // 返回主界面按钮
    private Button musicButton;             // 音乐播放按钮
    private Button operationButton;         // 进入操作按钮
    private GameObject musicImage;          // 音乐图片
    private HCTweenRectTranPosition starHCT;

    private void Awake()
    {
        musicButton = transform.Find("Music").GetComponent<Button>();
        musicImage = musicButton.transform.Find("Close").gameObject;
        backHomeButton = transform.Find("BackHome").GetComponent<Button>();
        operationButton = transform.Find("Star").GetComponent<Button>();
        // The tween is on this panel's own object.
        starHCT = GetComponent<HCTweenRectTranPosition>();

        backHomeButton.onClick.AddListener(OnBackHomeButtonClick);
        musicButton.onClick.AddListener(OnMusicButtonClick);
        operationButton.onClick.AddListener(OnOperationButtonClick);

    }

    public void OnHCTweenForMusic(int index)
    {
        // The position always resets to Form; only index 1 plays forward, so any other value
        // leaves the bar at Form.
        starHCT.transform.position = starHCT.Form;
        if (index == 1)
        {
            starHCT.PlayForward();
        }

    }
    /// <summary>
    /// 音乐按钮点击方法
    /// </summary>
    private void OnMusicButtonClick()
    {   // 判断是否在播放状态   // 注意判断要保持一致
        SoundManager.Instance.PlayClickButtonAudio();
        // Same convention as UIMain: inactive Close image means activate it and call
        // PlayOrStopSoundAudio(0), otherwise deactivate it and call 1.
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

    // 初始化生音乐播放区
    public void InitMusic()
    {
        // Copies UIMain's image state so both panels agree.
        bool isPlayState = PanelManager.instance.uiMain.CurrentMusicState();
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
    /// 当前音乐是不是在播放状态？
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
    /// 返回主界面按钮的点击方法
    /// </summary>
    private void OnBackHomeButtonClick()
    {
        if (!GameController._instance.mapRoot.isLoadingFinish)
            return;

        if (mGameData.isAlreadyPress)
            return;

        mGameData.isAlreadyPress = true;
        GameController._instance.mLogicScheduler.Schedule(() =>
        {
            SoundManager.Instance.PlayClickButtonAudio();
            // Shop exit needs both UIMain.isInShop and UILevel mode. It closes the shop text,
            // returns to the main menu and blocks guarded clicks until the map switch calls back.
            if (PanelManager.instance.uiMain.isInShop && mGameData.mGameModel == GameModel.UILevel)//在UIMail界面点击退出商城
            {
                if (PanelManager.instance.uiMain.isInShop)
                {
                    PanelManager.instance.uIShop.ColseText();
                }
                GameController._instance.pm.CloseCurrentPanel();
                GameController._instance.OpenUIMain();
                PanelManager.instance.uiMain.OnHCTweenForMain(1);
                GameController._instance.mapRoot.isLoadingFinish = false;
                GameController._instance.mapRoot.ShowAndHide(1, () =>
                {
                    GameController._instance.mapRoot.isLoadingFinish = true;
                });

                PanelManager.instance.uiMain.InitMusic();
                // Cleared so the next back-home press goes to Result.
                PanelManager.instance.uiMain.isInShop = false;
            }
            else
            {
                Result();
            }
            mGameData.isAlreadyPress = false;
        }, mGameData.speed);
    }

    /// <summary>
    /// 操作按钮点击方法
    /// </summary>
    private void OnOperationButtonClick()
    {
        // No isLoadingFinish check here, unlike back-home.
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
    /// 在结算界面执行的退出方法
    /// </summary>
    private void Result()
    {
        if (mGameData.mGameModel == GameModel.LevelBattle)
        {
            // In LevelBattle, once MaxLevel is above 11, an ad is shown when one is ready and none
            // is playing; the settlement panel then handles the return.
            if (mGameData.MaxLevel > 11 && SDKSupervisorDemo._ins.HasScreenADS && SDKSupervisorDemo._ins.ADSPlaying == false)
                SDKSupervisorDemo._ins.ShowADS(1, 0);
            PanelManager.instance.uISettelment.BackHomeInit();
        }
        else
        {
            // Any other mode returns straight to the main menu, with the same loading lock as the
            // shop exit.
            SoundManager.Instance.PlayChangePanelAudio("shcklnch");
            GameController._instance.pm.CloseCurrentPanel();
            GameController._instance.OpenUIMain();
            PanelManager.instance.uiMain.OnHCTweenForMain(1);
            GameController._instance.mapRoot.isLoadingFinish = false;
            GameController._instance.mapRoot.ShowAndHide(1, () =>
            {
                GameController._instance.mapRoot.isLoadingFinish = true;
            });
        }
        // The main menu's music image is synced after both branches.
        PanelManager.instance.uiMain.InitMusic();
    }

}
