/*
 * Rating prompt with five star buttons. OnEnable resets the panel to its asking state. A star tap
 * fills the stars up to the one tapped, stores its index in startCount and reveals the Next Time
 * and Continue buttons. They appear at once for the fifth star and through a logic scheduler call
 * keyed "time" for the second to fourth; the first star reveals nothing. Continue sends five-star
 * raters to the review URL with 20 Clone props, and everyone else to a suggestion view whose send
 * button grants 10. Every action button shares the mGameData.isAlreadyPress guard.
 */
using UnityEngine;
using UnityEngine.UI;
using GameBasic;

public class UIEvaluatePanel : BaseView
{
    public GameObject assetGameObj;
    public GameObject suggestObj;
    public Sprite[] contentTextSprite;
    public Sprite[] continueTextSprite;
    public Image m_AssetText;
    public Image m_ContentText;
    public Button m_CloseBut;
    public Button m_NextTimeBut;
    public Image m_NextTimeBut_Text;
    public Button m_sendSuggestButton;
    public Button m_ContinueBut;
    public Image m_ContinueBut_Text;
    public UIEvaluateStarsButton[] m_StarsArray;
    public RectTransform m_Finger;
    UIEvaluateStarsButton m_LastStars;
    Vector2 m_FingerStartPos;
    TimedAction m_DelayClose;
    public Image m_Text_StarsImage;
    public Image m_Text_DiamondImage;
    Vector2 m_Text_StarsImagePos;
    Vector2 m_Text_DiamondImagePos;
    /// <summary>
    /// While true, star taps are handled. It is set false once the follow-up buttons appear, which
    /// locks the rating, and is reset on each enable.
    /// </summary>
    bool m_ButControl;
    /// <summary>
    /// Zero-based index of the last tapped star; 4 means five stars and selects the review branch
    /// in Continue.
    /// </summary>
    int startCount;
    UIMain _uiMain;

    void Awake()
    {
        _uiMain = PanelManager.instance.uiMain;
        m_NextTimeBut.onClick.AddListener(() => {
            // isAlreadyPress is set here and cleared only at the end of the scheduled work, so any
            // tap on a guarded button before that work runs is dropped.
            if (mGameData.isAlreadyPress)
            {
                return;
            }
            mGameData.isAlreadyPress = true;
            GameController._instance.mLogicScheduler.Schedule(delegate
            {
                CommonWorkFlow.SDKManager.SDKSupervisor.GADesignEvent(-1, "Evaluate_Event", "Click_NextTime", mGameData.MaxLevel.ToString());
                suggestObj.SetActive(false);
                GameController._instance.pm.CloseCurrentPanel();
                mGameData.isAlreadyPress = false;
            }, mGameData.speed, string.Empty);
        });
        m_ContinueBut.onClick.AddListener(() => {
            if (mGameData.isAlreadyPress)
            {
                return;
            }
            mGameData.isAlreadyPress = true;
            GameController._instance.mLogicScheduler.Schedule(delegate
            {
                // Only a five-star rating (index 4) leads to the store review; any lower rating
                // opens the suggestion form instead.
                if(startCount == 4)
                {
                    CommonWorkFlow.SDKManager.SDKSupervisor.GADesignEvent(-1, "Evaluate_Event", "Click_ToGP", mGameData.MaxLevel.ToString());
                    GameController._instance.pm.CloseCurrentPanel();
                    DataManager.AddPropNum((int)ProportFormPool.Clone, 20);
                    _uiMain.OnOneAwardTips((int)ProportFormPool.Clone, _uiMain.propSprite[(int)ProportFormPool.Clone], 20);
                    Application.OpenURL(SDKSupervisorDemo._ins.GetReviewUrl());
                    mGameData.aldreadyAccess = true;
                    DataManager.SavePlayerData();
                }
                else
                {
                    CommonWorkFlow.SDKManager.SDKSupervisor.GADesignEvent(-1, "Evaluate_Event", "Click_Suggest", mGameData.MaxLevel.ToString());
                    assetGameObj.SetActive(false);
                    suggestObj.SetActive(true);
                }
                mGameData.isAlreadyPress = false;
            }, mGameData.speed, string.Empty);
        });
        m_CloseBut.onClick.AddListener(() => {
            if (mGameData.isAlreadyPress)
            {
                return;
            }
            mGameData.isAlreadyPress = true;
            GameController._instance.mLogicScheduler.Schedule(delegate
             {
                CommonWorkFlow.SDKManager.SDKSupervisor.GADesignEvent(-1, "Evaluate_Event", "Click_Close", mGameData.MaxLevel.ToString());
                // A close is logged as a zero-star rating.
                CommonWorkFlow.SDKManager.SDKSupervisor.GADesignEvent(-1, "Evaluate_Event", "Click_Star_" + 0, mGameData.MaxLevel.ToString());
                suggestObj.SetActive(false);
                GameController._instance.pm.CloseCurrentPanel();
                mGameData.isAlreadyPress = false;
            }, mGameData.speed, string.Empty);
        });
        m_sendSuggestButton.onClick.AddListener(() => {
            if (mGameData.isAlreadyPress)
            {
                return;
            }
            mGameData.isAlreadyPress = true;
            GameController._instance.mLogicScheduler.Schedule(delegate
            {
                CommonWorkFlow.SDKManager.SDKSupervisor.GADesignEvent(-1, "Evaluate_Event", "Click_Send", mGameData.MaxLevel.ToString());
                // Sending feedback marks aldreadyAccess and grants 10 Clone props, half the
                // five-star reward, then saves.
                mGameData.aldreadyAccess = true;
                suggestObj.SetActive(false);
                GameController._instance.pm.CloseCurrentPanel();
                DataManager.AddPropNum((int)ProportFormPool.Clone, 10);
                _uiMain.OnOneAwardTips((int)ProportFormPool.Clone, _uiMain.propSprite[(int)ProportFormPool.Clone], 10);
                DataManager.SavePlayerData();
                mGameData.isAlreadyPress = false;
            }, mGameData.speed, string.Empty);
        });
        m_LastStars = m_StarsArray[m_StarsArray.Length - 1];
        // The finger's rest position is captured once so that every reopen can put it back.
        m_FingerStartPos = m_Finger.transform.localPosition;
        m_Text_StarsImagePos = m_Text_StarsImage.rectTransform.anchoredPosition;
        m_Text_DiamondImagePos = m_Text_DiamondImage.rectTransform.anchoredPosition;
    }

    void Start()
    {
        for(int i = 0; i < m_StarsArray.Length; i++)
        {
            // Passing i into a method gives each listener its own copy of the index. A lambda
            // capturing the loop variable directly would share one i and see its final value.
            AddStarsButtonOnClick(m_StarsArray[i], i);
        }
    }

    void OnEnable()
    {
        // OnEnable runs on every reopen, so an earlier rating never carries over. On the first
        // activation, Awake has already run by this point.
        ReStartStarsButton();
        CloseImage();
    }

    void Update()
    {
        if (m_DelayClose != null)
        {
            m_DelayClose.Update();
        }
    }

    void ReStartStarsButton()
    {
        // contentTextSprite needs at least three entries and continueTextSprite at least two,
        // because the star handler uses indices up to 2 and 1.
        assetGameObj.SetActive(true);
        suggestObj.SetActive(false);
        m_ButControl = true;
        m_ContentText.sprite = contentTextSprite[0];
        m_ContentText.SetNativeSize();
        m_ContinueBut_Text.sprite = continueTextSprite[0];
        m_ContinueBut_Text.SetNativeSize();
        for (int i= 0; i < m_StarsArray.Length; i++)
        {
            m_StarsArray[i].m_StarsMask.gameObject.SetActive(false);
        }
        m_NextTimeBut.gameObject.SetActive(false);
        m_ContinueBut.gameObject.SetActive(false);
        m_Finger.transform.localPosition = m_FingerStartPos;
    }

    void AddStarsButtonOnClick(UIEvaluateStarsButton item, int index)
    {
        item.m_StarsButton.onClick.AddListener(() => {
            StarsButtonOnClick(index);
        });
    }

    void StarsButtonOnClick(int index)
    {
        if (!m_ButControl)
        {
            return;
        }
        // The logged star number is one-based, so index 2 reports Click_Star_3.
        CommonWorkFlow.SDKManager.SDKSupervisor.GADesignEvent(-1, "Evaluate_Event", "Click_Star_" + (index + 1), mGameData.MaxLevel.ToString());
        // Cancels a still-pending reveal from an earlier tap so that only the latest choice shows
        // its buttons.
        GameController._instance.mLogicScheduler.UnSchedule("time");
        startCount = index;
        m_DelayClose = null;
        // Fills masks 0 through index and clears the rest. For example, index 2 lights three stars
        // and clears the fourth and fifth.
        for (int i = 0; i < m_StarsArray.Length; i++)
        {
            if (i < index + 1)
            {
                if (!m_StarsArray[i].m_StarsMask.gameObject.activeSelf)
                {
                    m_StarsArray[i].m_StarsMask.gameObject.SetActive(true);
                }
            }
            else if (m_StarsArray[i].m_StarsMask.gameObject.activeSelf)
            {
                m_StarsArray[i].m_StarsMask.gameObject.SetActive(false);
            }
        }
        // Five stars switch to the second continue sprite and the third content sprite, show both
        // text images with the diamond at x 269, and lock further taps immediately.
        if (index == 4)
        {
            m_NextTimeBut.gameObject.SetActive(true);
            m_ContinueBut.gameObject.SetActive(true);
            m_ContinueBut_Text.sprite = continueTextSprite[1];
            m_ContentText.sprite = contentTextSprite[2];
            m_ContinueBut_Text.SetNativeSize();
            m_ContentText.SetNativeSize();
            m_Text_DiamondImage.transform.localPosition = new Vector2(269, -58);
            OpenImage();
            m_ButControl = false;
            m_Finger.anchoredPosition = new Vector2(351, -446);
        }
        else if(index != 0 && index != 4)
        {
            GameController._instance.mLogicScheduler.Schedule(delegate
            {
                m_NextTimeBut.gameObject.SetActive(true);
                m_ContinueBut.gameObject.SetActive(true);
                m_ContinueBut_Text.sprite = continueTextSprite[0];
                m_ContentText.sprite = contentTextSprite[1];
                m_ContinueBut_Text.SetNativeSize();
                m_ContentText.SetNativeSize();
                // Only the diamond image is shown here, moved to x -15; the stars image stays
                // hidden.
                m_Text_DiamondImage.gameObject.SetActive(true);
                m_Text_DiamondImage.transform.localPosition = new Vector2(-15, -58);
                m_ButControl = false;
                m_Finger.anchoredPosition = new Vector2(351, -446);

            }, 1f, "time");           
        }
    }

    void OpenImage()
    {
        m_Text_StarsImage.gameObject.SetActive(true);
        m_Text_DiamondImage.gameObject.SetActive(true);
    }

    void CloseImage()
    {
        m_Text_StarsImage.gameObject.SetActive(false);
        m_Text_DiamondImage.gameObject.SetActive(false);
    }
}
