/*
 * Runs the shop panel. Each button click disables that button at once and hands its real work to
 * the logic scheduler after a delay of mGameData.speed. Item 0 plays a rewarded video that grants
 * props. Items 1 and 2 swap the item list for a text panel. The ad-removal button plays videos
 * that raise mGameData.watchADSTimes toward a cap of 5. LoopAdsButtonState polls video
 * availability once a second to grey and lock the ad buttons, and ColseText stops that loop and
 * restores the item list; Awake must run first because it resolves every child reference the other
 * methods use.
 */
using System;
using CommonWorkFlow;
using CommonWorkFlow.SDKManager;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIShop : BaseView
{
    /// <summary>
    /// Code treats index 0 as the video reward and indexes 1 and 2 as text-panel openers; the
    /// restore loops stop at Length - 1, so the last entry is never reactivated by them.
    /// </summary>
    public Button[] shopItem;
    /// <summary>
    /// Sprites 0 and 1 are the icons shown in reward popups for props 0 and 1.
    /// </summary>
    public Image[] ItemSprite;
    /// <summary>
    /// Panel background whose alpha drops to 0.8 in ShowBgImage and returns to 1 shortly after
    /// leaving the shop.
    /// </summary>
    private Image BGImage;
    public Image vedioImage;

    [HideInInspector]
    public Button outADSButton;

    [HideInInspector]
    public Text textTitle;

    [HideInInspector]
    public Text mainBody;

    /// <summary>
    /// Shows progress as "n/5", for example "3/5" after three counted videos.
    /// </summary>
    private Text watchTimesText;

    public HCTweenRectTranPosition[] item;
    /// <summary>
    /// Awake overwrites these with the graphics under shopItem[0] and outADSButton, so inspector
    /// assignments are not kept; these are exactly the graphics LoopAdsButtonState greys out.
    /// </summary>
    public Image[] shopImage;
    public Text[] shopText;
    public Image[] outADSImage;

    /// <summary>
    /// Joined one entry per line into mainBody when shopItem[1] is clicked.
    /// </summary>
    private static readonly string[] outADS = new string[]
    {
        "啊哈哈，那个插屏广告确实挺烦的^_^",
        "但那都是无良策划逼的，",
        "作为一个还有良心的程序猿，",
        "我偷偷的埋个坑~ ",
        "嘻嘻嘻~ ",
        "一次性观看<color=red>5个</color>视频广告，",
        "可以<color=red>免除</color>当天除视频外的所有<color=red>插屏广告</color>~",
        "嗯，我真是个商业天才"
    };


    /// <summary>
    /// Joined one entry per line into mainBody when shopItem[2] is clicked.
    /// </summary>
    private static readonly string[] eatFood = new string[]
    {
        "很抱歉，不得不在游戏中加点广告o(╥﹏╥)o，只能在尽量不影响游戏节奏的情况下加吧。",
        " ",
        "随缘点击， 不喜勿喷。",
        " ",
        "游戏中的广告点如下，祝您避广成功~：",
        "1、游戏中失败之后，可通过看广告复活，加4条命哦~不亏~血赚~ ",
        "2、每通2关会有一个插屏广告，可跳过~",
        " ",
         "另外，上面某个程序猿偷偷留了个去广告的坑~",
        "当我没看见，哼~ ",
        "算啦~本策划就不追究他了^_^~"
    };

    private static readonly string outADSTitle = "去广告说明";
    private static readonly string eatFoodTitle = "恰饭声明";
    private static Action<int> ga;

    void Awake()
    {
        // Paths are relative to this object, so renaming Panel, BG or their children makes
        // GetComponent run on null and Awake throw.
        BGImage = transform.Find("Panel").GetComponent<Image>();
        outADSButton = transform.Find("BG/OutADSButton").GetComponent<Button>();
        textTitle = transform.Find("BG/textTitle").GetComponent<Text>();
        mainBody = transform.Find("BG/mainBody").GetComponent<Text>();
        watchTimesText = outADSButton.transform.Find("Text").GetComponent<Text>();
        shopImage = shopItem[0].GetComponentsInChildren<Image>();
        shopText = shopItem[0].GetComponentsInChildren<Text>();
        outADSImage = outADSButton.GetComponentsInChildren<Image>();
    }

    // Use this for initialization
    void Start()
    {
        // Only a count of exactly 5 disables the button here, whereas InitButton and
        // LoopAdsButtonState compare with < 5.
        if (mGameData.watchADSTimes == 5)
        {
            outADSButton.interactable = false;
        }

        watchTimesText.text = mGameData.watchADSTimes + "/5";

        AddButtonListen();
    }

    public void OnShopPanelClick()
    {
        // Leaving the shop is handled only in LevelBattle mode; in other modes the click does
        // nothing.
        if(mGameData.mGameModel == GameModel.LevelBattle)
        {
            for (int i = 0; i < shopItem.Length - 1; i++)
            {
                shopItem[i].gameObject.SetActive(true);
            }

            textTitle.gameObject.SetActive(false);
            mainBody.gameObject.SetActive(false);
            outADSButton.gameObject.SetActive(false);

            GameController._instance.OpenUIBattle();
            PanelManager.instance.uIBattle.UpdateButtonText();
            PanelManager.instance.uIBattle.propGameObj.SetActive(true);
            // Sets the time scale back to 1 so anything driven by scaled time runs again in
            // battle.
            Time.timeScale = 1;
            // The 0.2 s delay keeps isInShop true and the background dimmed briefly after the
            // battle UI opens, then clears both together.
            GameController._instance.mLogicScheduler.Schedule(() => {
                PanelManager.instance.uiMain.isInShop = false;
                BGImage.color = new Color(1f, 1f, 1f, 1f);

            }, 0.2f, string.Empty);
        }
        
    }

    public void InitButton()
    {
        // Re-enables every item, including those the click handlers left disabled, and enables the
        // ad-removal button only while fewer than five videos are counted.
        for (int i = 0; i< shopItem.Length; i++)
        {
            shopItem[i].interactable = true;
        }

        if(mGameData.watchADSTimes < 5)
        {
            outADSButton.interactable = true;
        }
        else
        {
            outADSButton.interactable = false;
        }
    }

    public void ShowBgImage()
    {
        // Dims the panel to 80% opacity; OnShopPanelClick later restores it to full opacity.
        BGImage.color = new Color(1f, 1f, 1f, 0.8f);
    }



    #region 添加按钮监听
    private void AddButtonListen()
    {
        // Every handler below follows the same pattern: it locks its button immediately so
        // repeated clicks cannot queue, then does the work after mGameData.speed via the
        // scheduler.
        outADSButton.onClick.AddListener(
            delegate ()
            {
                for (int i = 0; i < shopItem.Length; i++)
                {
                    shopItem[i].interactable = true;
                }
                // Stays locked until the video callback unlocks it; if no video is available the
                // ad call is skipped, and only InitButton or LoopAdsButtonState turns it back on.
                outADSButton.interactable = false;
                GameController._instance.mLogicScheduler.Schedule(()=> {
                    WatchADSToCloseADS();
                    SDKSupervisor.GADesignEvent(-1, "Shop_Event", "Click_FreeProp");
                }, mGameData.speed, string.Empty);
                
            }
        );

        shopItem[0].onClick.AddListener(
            delegate ()
            {

                // Unlocked again only inside the reward callback in BuyShopItem.
                shopItem[0].interactable = false;
                GameController._instance.mLogicScheduler.Schedule(() =>
                {
                    BuyShopItem(0);
                    SDKSupervisor.GADesignEvent(-1, "Shop_Event", "Click_FreeProp");
                }, mGameData.speed, string.Empty);


            }
        );

        shopItem[1].onClick.AddListener(
            delegate ()
            {
                shopItem[1].interactable = false;
                GameController._instance.mLogicScheduler.Schedule(() =>
                {
                    // Hides every active item so the text panel takes their place; ColseText
                    // brings back all but the last.
                    for (int i = 0; i < shopItem.Length; i++)
                    {
                        if (shopItem[i].gameObject.activeInHierarchy)
                        {
                            shopItem[i].gameObject.SetActive(false);
                        }
                    }

                    textTitle.gameObject.SetActive(true);
                    mainBody.gameObject.SetActive(true);
                    // Only this panel shows the ad-removal button; the shopItem[2] panel leaves it
                    // hidden.
                    outADSButton.gameObject.SetActive(true);
                    textTitle.text = outADSTitle;
                    mainBody.text = string.Empty;
                    // Appends each line plus "\n", so the body always ends with a trailing
                    // newline.
                    for (int i = 0; i < outADS.Length; i++)
                    {
                        mainBody.text = mainBody.text + outADS[i] + "\n";
                    }

                    SDKSupervisor.GADesignEvent(-1, "Shop_Event", "Click_BuyShotProp", mGameData.MaxLevel.ToString());

                }, mGameData.speed, string.Empty);


            }
        );

        shopItem[2].onClick.AddListener(
            delegate ()
            {
                shopItem[2].interactable = false;
                GameController._instance.mLogicScheduler.Schedule(() =>
                {
                    for (int i = 0; i < shopItem.Length; i++)
                    {
                        if (shopItem[i].gameObject.activeInHierarchy)
                        {
                            shopItem[i].gameObject.SetActive(false);
                        }
                    }

                    textTitle.gameObject.SetActive(true);
                    mainBody.gameObject.SetActive(true);
                    textTitle.text = eatFoodTitle;
                    mainBody.text = string.Empty;
                    for (int i = 0; i < eatFood.Length; i++)
                    {
                        mainBody.text = mainBody.text + eatFood[i] + "\n";
                    }
                    SDKSupervisor.GADesignEvent(-1, "Shop_Event", "Click_BuySplitProp", mGameData.MaxLevel.ToString());


                }, mGameData.speed, string.Empty);

                
            }
        );
    }

    public void ColseText()
    {
        // Stops the polling loop by the key LoopAdsButtonState schedules itself under.
        GameController._instance.mLogicScheduler.UnSchedule("LoopAdsButtonState");

        for (int i = 0; i < shopItem.Length - 1; i++)
        {
            if (!shopItem[i].gameObject.activeInHierarchy)
            {
                shopItem[i].gameObject.SetActive(true);
            }
        }

        textTitle.gameObject.SetActive(false);
        mainBody.gameObject.SetActive(false);
        outADSButton.gameObject.SetActive(false);
    }
    #endregion

    private void WatchADSToCloseADS()
    {
        // With no video loaded or one already playing, nothing happens: the counter is unchanged
        // and the button stays locked.
        if (SDKSupervisorDemo._ins.HasVideoADS && !(SDKSupervisorDemo._ins.ADSPlaying))
        {
            SDKSupervisorDemo._ins.ShowADS(2, 0, () =>
            {

                outADSButton.interactable = true;
                // The counter grows only inside the ShowADS callback; from 4 it becomes 5, the
                // label reads "5/5" and the button is locked again.
                mGameData.watchADSTimes++;
                watchTimesText.text = mGameData.watchADSTimes + "/5";

                if (mGameData.watchADSTimes == 5)
                {
                    outADSButton.interactable = false;
                }
            });
        }

    }

    public void OnHCTweenForShop(int index)
    {

    }

    /// <summary>
    /// Plays the click sound, starts the ad or purchase for the given index, then refreshes and
    /// saves.
    /// </summary>
    private void BuyShopItem(int index)
    {
        SoundManager.Instance.PlayClickButtonAudio();
        switch (index)
        {
            case 0:
                // Uses the same availability guard as WatchADSToCloseADS; if the guard fails,
                // shopItem[0] stays locked.
                if (SDKSupervisorDemo._ins.HasVideoADS && !(SDKSupervisorDemo._ins.ADSPlaying))
                {
                    SDKSupervisorDemo._ins.ShowADS(2, 0, () =>
                    {
                        Debug.LogError("callback is running");
                        // Grants 3 of prop 0 and 3 of prop 1, shows both in one popup with an
                        // entry count of 2, then unlocks the button.
                        DataManager.AddPropNum((int)ProportFormPool.Scattering, 3);
                        DataManager.AddPropNum((int)ProportFormPool.Clone, 3);
                        OnTwoAwardTips(2, ItemSprite[0].sprite, ItemSprite[1].sprite, 3, 3);
                        shopItem[0].interactable = true;

                    });
                }
                break;
            case 1:
                SDKSupervisorDemo.purchaser.DoIapPurchase(1, (i) =>
                {
                    if (i == 0)
                    {

                    }
                    else if (i == 1)
                    {

                        DataManager.AddPropNum(0, 20);
                        OnOneAwardTips(1, ItemSprite[0].sprite, 20);
                    }
                });

                break;
            case 2:
                SDKSupervisorDemo.purchaser.DoIapPurchase(0, (i) =>
                {
                    if (i == 0)
                    {

                    }
                    else if (i == 1)
                    {

                        DataManager.AddPropNum(1, 15);
                        OnOneAwardTips(1, ItemSprite[1].sprite, 15);
                    }
                });

                break;
            case 3:
                SDKSupervisorDemo.purchaser.DoIapPurchase(2, (i) =>
                {
                    if (i == 0)
                    {

                    }
                    else if (i == 1)
                    {

                    }
                });
                break;
        }

        // This step runs right after the request is made, not inside its callback. The battle prop
        // counter is refreshed only in LevelBattle mode, while player data is saved in every mode.
        if(mGameData.mGameModel == GameModel.LevelBattle)
        PanelManager.instance.uIBattle.InitPropCount();
        DataManager.SavePlayerData();
    }

    /// <summary>
    /// Wraps one sprite and amount into single-element arrays; lowercase itemNum goes to
    /// OpenUIAwardTip as the entry count and ItemNum as the amount, as in (1, sprite, 20).
    /// </summary>
    public void OnOneAwardTips(int itemNum, Sprite ItemSprite, int ItemNum)
    {
        Sprite[] sprites = { ItemSprite };
        int[] amounts = { ItemNum };
        GameController._instance.OpenUIAwardTip(itemNum, sprites, amounts);
    }

    /// <summary>
    /// Two-entry form of OnOneAwardTips, called with an itemNum of 2 so the count matches both
    /// arrays.
    /// </summary>
    public void OnTwoAwardTips(int itemNum, Sprite ItemSprite, Sprite ItemSprite2, int ItemNum, int ItemNum2)
    {
        Sprite[] sprites = { ItemSprite, ItemSprite2 };
        int[] amounts = { ItemNum, ItemNum2 };
        GameController._instance.OpenUIAwardTip(itemNum, sprites, amounts);
    }

    public void LoopAdsButtonState()
    {
        // When a video is available, item 0 unlocks and the ad-removal button unlocks only below 5
        // views. In that case the grey shader keyword is cleared on every collected graphic;
        // otherwise both buttons lock and the keyword is set.
        if (SDKSupervisorDemo._ins.HasVideoADS)
        {

            shopItem[0].interactable = true;
            if(mGameData.watchADSTimes < 5)
            {
                outADSButton.interactable = true;
            }
            else
            {
                outADSButton.interactable = false;
            }

            for (int i = 0; i < shopImage.Length; i++)
            {
                shopImage[i].material.DisableKeyword("IMAGE_GREY_ON");
            }

            for (int i = 0; i < shopText.Length; i++)
            {
                shopText[i].material.DisableKeyword("IMAGE_GREY_ON");
            }

            for (int i = 0; i < outADSImage.Length; i++)
            {
                outADSImage[i].material.DisableKeyword("IMAGE_GREY_ON");
            }
        }
        else
        {
            shopItem[0].interactable = false;
            outADSButton.interactable = false;
            for (int i = 0; i < shopImage.Length; i++)
            {
                shopImage[i].material.EnableKeyword("IMAGE_GREY_ON");
            }

            for (int i = 0; i < shopText.Length; i++)
            {
                shopText[i].material.EnableKeyword("IMAGE_GREY_ON");
            }

            for (int i = 0; i < outADSImage.Length; i++)
            {
                outADSImage[i].material.EnableKeyword("IMAGE_GREY_ON");
            }
        }

        // Reschedules itself every 1.0 s under the key "LoopAdsButtonState", so the loop continues
        // until ColseText unschedules that key.
        GameController._instance.mLogicScheduler.Schedule(LoopAdsButtonState,
        1.0f, "LoopAdsButtonState");
    }
}
