/*
 * Drives the pause menu: Continue resumes play, Again restarts the level, and Back Home returns to
 * the main menu. Each button is guarded by mGameData.isAlreadyPress and defers its work by
 * mGameData.speed. Each may also try an ad once MaxLevel exceeds 11, and it clears the flag when
 * done. Every exit path sets Time.timeScale back to 1.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UISetting : BaseView {

    private Button continueButton;
    private Button backHomeButton;
    private Button againButton;
    private Animator continueAnimator;
    private Animator backHomeAnimator;
    private Animator againAnimator;
    private HCTweenRectTranPosition MovingBox;

    private void Awake() {
        MovingBox = transform.Find("MovingBox").GetComponent<HCTweenRectTranPosition>();
        continueButton = transform.Find("MovingBox/ContinueButton").GetComponent<Button>();
        backHomeButton = transform.Find("MovingBox/BackHomeButton").GetComponent<Button>();
        againButton = transform.Find("MovingBox/AgainButton").GetComponent<Button>();
        continueAnimator = continueButton.GetComponent<Animator>();
        backHomeAnimator = backHomeButton.GetComponent<Animator>();
        againAnimator = againButton.GetComponent<Animator>();
        // Unscaled time keeps the button animations running while Time.timeScale is 0.
        continueAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
        backHomeAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
        againAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
        continueButton.onClick.AddListener(OnContinueButtonClick);
        backHomeButton.onClick.AddListener(OnBackHomeButtonClick);
        againButton.onClick.AddListener(OnAgainButtonClick);
    }

    private void Start() {
    }

    public void OnHCTForSetting() {
        // Snaps the box to its Form position before PlayForward, so the slide starts from the same
        // place each time the menu opens.
        MovingBox.transform.position = MovingBox.Form;
        MovingBox.PlayForward();
    }

    private void OnContinueButtonClick() {
        if (mGameData.isAlreadyPress)
            return;
        CommonWorkFlow.SDKManager.SDKSupervisor.GADesignEvent(15, "GamingAfter15_Pause", "Click_Continue");
        // The banner check runs immediately on click, before the press flag is set and before the
        // delayed work.
        if(SDKSupervisorDemo._ins.HasBanner&&!SDKSupervisorDemo._ins.ADSPlaying)
        {
            SDKSupervisorDemo._ins.ShowADS(0, 0);
        }
        mGameData.isAlreadyPress = true;
        GameController._instance.mLogicScheduler.Schedule(() => {
            if (mGameData.MaxLevel > 11&& SDKSupervisorDemo._ins.HasScreenADS && !SDKSupervisorDemo._ins.ADSPlaying) {
                SDKSupervisorDemo._ins.ShowADS(1, 0);
            }
            SoundManager.Instance.PlayClickButtonAudio();
            SoundManager.Instance.PlayChangePanelAudio("shcklnch");
            // Restores normal time before closing the panel and re-showing the prop controls.
            Time.timeScale = 1f;
            mGameData.OnBattle = true;
            GameController._instance.pm.CloseCurrentPanel();
            PanelManager.instance.uIBattle.propGameObj.SetActive(true);
            // After a further 0.01 delay, isShooting is cleared, but only if isUpPress is false at
            // that moment.
            GameController._instance.mLogicScheduler.Schedule(() => {
                if (GameController._instance.mapRoot.shootGun.isUpPress == false)
                    GameController._instance.mapRoot.shootGun.isShooting = false;
            }, 0.01f);
            mGameData.isAlreadyPress = false;
        }, mGameData.speed);
    }

    private void OnBackHomeButtonClick() {
        if (mGameData.isAlreadyPress)
            return;
        CommonWorkFlow.SDKManager.SDKSupervisor.GADesignEvent(15, "GamingAfter15_Pause", "Click_MainMenu");
        mGameData.isAlreadyPress = true;
        GameController._instance.mLogicScheduler.Schedule(() => {
            if (mGameData.MaxLevel > 11&& SDKSupervisorDemo._ins.HasScreenADS && !SDKSupervisorDemo._ins.ADSPlaying) {
                SDKSupervisorDemo._ins.ShowADS(1, 0);
            }
            SoundManager.Instance.PlayClickButtonAudio();
            // The moving collider is hidden before leaving the level, both here and in the Again
            // handler.
            GameController._instance.mapRoot.shootGun.MovingColliderTrans.gameObject.SetActive(false);
            BackHomeInit();
            mGameData.isAlreadyPress = false;
        }, mGameData.speed);
    }

    private void OnAgainButtonClick() {
        if (mGameData.isAlreadyPress)
            return;
        CommonWorkFlow.SDKManager.SDKSupervisor.GADesignEvent(15, "GamingAfter15_Pause", "Click_Restart");
        mGameData.isAlreadyPress = true;
        GameController._instance.mLogicScheduler.Schedule(() => {
            if (mGameData.MaxLevel > 11&& SDKSupervisorDemo._ins.HasScreenADS && !SDKSupervisorDemo._ins.ADSPlaying) {
                SDKSupervisorDemo._ins.ShowADS(1, 0);
            }
            SoundManager.Instance.PlayClickButtonAudio();
            GameController._instance.mapRoot.shootGun.MovingColliderTrans.gameObject.SetActive(false);
            AgainInit();
            mGameData.isAlreadyPress = false;
        }, mGameData.speed);
    }

    private void AgainInit() {
        Time.timeScale = 1f;
        // The mode stays UILevel for 0.2 while the map reinitialises, then becomes LevelBattle.
        mGameData.mGameModel = GameModel.UILevel;
        GameController._instance.OpenUIBattle();
        GameController._instance.mapRoot.AgainInit();
        GameController._instance.mLogicScheduler.Schedule(() => {
            mGameData.mGameModel = GameModel.LevelBattle;
        }, 0.2f);
    }
    /// <summary>
    /// Unlike the result screen's BackHomeInit, this one closes a single panel and also zeroes
    /// currentSquareCount.
    /// </summary>
    private void BackHomeInit() {
        Time.timeScale = 1f;
        GameController._instance.mapRoot.GoHomeInit();
        GameController._instance.pm.CloseCurrentPanel();
        GameController._instance.OpenUIMain();
        PanelManager.instance.uiMain.OnHCTweenForMain(1);
        mGameData.OnBattle = false;
        mGameData.currentSquareCount = 0;
    }
}
