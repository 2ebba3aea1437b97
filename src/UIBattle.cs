/*
 * Battle HUD with a pause button, two prop buttons and a lives counter. Awake resolves every
 * control by a fixed child path, so renaming the hierarchy breaks it. Prop counts come from
 * mGameData.DBPropNums, indexed by the prop enum's integer as text. A tap with stock spends one
 * prop through DataManager and triggers its effect on mapRoot, while a tap with none freezes time
 * and opens the shop. Pause and prop taps are ignored until mapRoot reports that loading has
 * finished.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIBattle : BaseView 
{
    Button pauseButton;
    Button shootPropButton;
    Button clonePropButton;
    Text propScatteringCount;
    Text propSplitingCount;
    Text livesText;
    GameObject maskPanel;
    private Button cheatButton;
    /// <summary>
    /// Holds all HCTweenRectTranPosition components on TopBox. HCTGoMoving uses entries 0 and 1, so
    /// at least two are needed.
    /// </summary>
    HCTweenRectTranPosition[] TopBox;
    HCTweenRectTranPosition BottonBox;
    public GameObject propGameObj;
    void Awake()
    {
        cheatButton = transform.Find("All/TopBox/LifeInfo").GetComponent<Button>();
        pauseButton = transform.Find("All/TopBox/PauseButton").GetComponent<Button>();
        shootPropButton = transform.Find("All/BottonBox/PropInfo/Shoot").GetComponent<Button>();
        clonePropButton = transform.Find("All/BottonBox/PropInfo/Clone").GetComponent<Button>();
        propScatteringCount = shootPropButton.transform.Find("Text").GetComponent<Text>();
        propSplitingCount = clonePropButton.transform.Find("Text").GetComponent<Text>();
        livesText  = transform.Find("All/TopBox/LifeInfo/Text").GetComponent<Text>();
        maskPanel = transform.Find("All/Image").gameObject;
        pauseButton.onClick.AddListener(OnPauseButtonClick);
        shootPropButton.onClick.AddListener(OnShootPropButtonClick);
        clonePropButton.onClick.AddListener(OnClonePropButtonClick);
        TopBox = transform.Find("All/TopBox").GetComponents<HCTweenRectTranPosition>();
        BottonBox = transform.Find("All/BottonBox").GetComponent<HCTweenRectTranPosition>();
        // Tapping the lives display adds 100 of each prop when SDKSupervisorDemo._ins.IsShowBT()
        // allows it, then refreshes the labels.
        cheatButton.onClick.AddListener(() => {
            if (SDKSupervisorDemo._ins.IsShowBT())
            {
                DataManager.AddPropNum((int)ProportFormPool.Scattering, 100);
                DataManager.AddPropNum((int)ProportFormPool.Clone, 100);
                UpdateButtonText();
            }
        });
    }

    /// <summary>
    /// Index 1 snaps top tween 0 and the bottom box to their Form positions, plays both forward and
    /// hides the mask at zero scale. Index 0 plays top tween 1 forward, plays the bottom box in
    /// reverse and shows the mask at (1, 1.5). Any other value does nothing.
    /// </summary>
    public void HCTGoMoving(int index)
    {
        if (index == 1)
        {
            TopBox[0].transform.position = TopBox[0].Form;
            TopBox[0].PlayForward();

            BottonBox.transform.position = BottonBox.Form;
            BottonBox.PlayForward();

            maskPanel.transform.localScale = Vector2.zero;

        }
        else if (index == 0)
        {
            TopBox[1].transform.position = TopBox[1].Form;
            TopBox[1].PlayForward();

            BottonBox.transform.position = BottonBox.Form;
            BottonBox.PlayReverse();

            maskPanel.transform.localScale = new Vector2(1, 1.5f);
        }
    }
    void Start()
    {
        // Adding string.Empty turns the enum's int into its decimal text, which is the index
        // DBPropNums is read with.
        propScatteringCount.text = "X" + mGameData.DBPropNums[((int)ProportFormPool.Scattering) + string.Empty];
        propSplitingCount.text = "X" + mGameData.DBPropNums[((int)ProportFormPool.Clone) + string.Empty];
    }

    void OnPauseButtonClick()
    {
        if (!GameController._instance.mapRoot.isLoadingFinish){
            return;
        }

        SDKSupervisorDemo._ins.RemoveADS();
        // The second ad call happens only from MaxLevel 12 upward.
        if (mGameData.MaxLevel > 11)
        {
            SDKSupervisorDemo._ins.ShowADS(1, 0);
        }
        propGameObj.SetActive(false);
        SoundManager.Instance.PlayChangePanelAudio("Pause");
        SoundManager.Instance.PlayClickButtonAudio();
        // timeScale 0 freezes time-scaled movement and fixed updates, and nothing in this handler
        // sets it back.
        Time.timeScale = 0;
        GameController._instance.OpenUISetting();
        PanelManager.instance.uISetting.OnHCTForSetting();
        GameController._instance.mapRoot.shootGun.isShooting = true;
        mGameData.OnBattle = false;
    }

    void OnShootPropButtonClick()
    {
        if (!GameController._instance.mapRoot.isLoadingFinish)return;
        SoundManager.Instance.PlayClickButtonAudio();
        // With no stock, this logs an analytics event, hides the prop object, freezes time and
        // opens the shop with isInShop set, instead of using the prop.
        if (mGameData.DBPropNums[((int)ProportFormPool.Scattering) + string.Empty] <= 0)
        {
            CommonWorkFlow.SDKManager.SDKSupervisor.GADesignEvent(-1, "Gaming_NoProp");
            SDKSupervisorDemo._ins.RemoveADS();
            propGameObj.SetActive(false);
            Time.timeScale = 0;
            PanelManager.instance.uiMain.isInShop = true;
            GameController._instance.OpenUIShop();
            PanelManager.instance.uIShop.InitButton();
            PanelManager.instance.uIShop.ShowBgImage();
        }
        else
        {
            DataManager.ReducePropNum((int)ProportFormPool.Scattering, 1);
            GameController._instance.mapRoot.OnScattering();
            // The label is re-read after the reduction call so that it shows the count left.
            propScatteringCount.text = "X" + mGameData.DBPropNums[((int)ProportFormPool.Scattering) + string.Empty];
        }

    }

    void OnClonePropButtonClick()
    {
        if (!GameController._instance.mapRoot.isLoadingFinish)return;
        SoundManager.Instance.PlayClickButtonAudio();
        // Follows the same flow as the shoot button, using the Clone prop and mapRoot.OnSpliting.
        if (mGameData.DBPropNums[((int)ProportFormPool.Clone) + string.Empty] <= 0)
        {
            CommonWorkFlow.SDKManager.SDKSupervisor.GADesignEvent(-1, "Gaming_NoProp");
            SDKSupervisorDemo._ins.RemoveADS();
            propGameObj.SetActive(false);
            Time.timeScale = 0;
            PanelManager.instance.uiMain.isInShop = true;
            GameController._instance.OpenUIShop();
            PanelManager.instance.uIShop.InitButton();
            PanelManager.instance.uIShop.ShowBgImage();
        }
        else
        {
            DataManager.ReducePropNum((int)ProportFormPool.Clone, 1);
            GameController._instance.mapRoot.OnSpliting();
            propSplitingCount.text = "X" + mGameData.DBPropNums[((int)ProportFormPool.Clone) + string.Empty];
        }
    }

    public void UpdateButtonText()
    {
        propScatteringCount.text = "X" + mGameData.DBPropNums[((int)ProportFormPool.Scattering) + string.Empty];
        propSplitingCount.text = "X" + mGameData.DBPropNums[((int)ProportFormPool.Clone) + string.Empty];
        livesText.text = "X" + mGameData.currentLives;
    }

    public void HitLifes(int hitTimes)
    {
        // Lowers currentLives by exactly one per call and shows the result, so 3 becomes "X2".
        mGameData.currentLives--;
        livesText.text = "X" + mGameData.currentLives;
    }

    public void InitLifes()
    {
        livesText.text = "X" + mGameData.currentLives;
    }

    public void InitPropCount()
    {
        propScatteringCount.text = "X" + mGameData.DBPropNums[((int)ProportFormPool.Scattering) + string.Empty];
        propSplitingCount.text = "X" + mGameData.DBPropNums[((int)ProportFormPool.Clone) + string.Empty];
        livesText.text = "X" + mGameData.currentLives;
        // Besides refreshing all three labels, this plays the entry tweens through case 1.
        HCTGoMoving(1);
    }
}
