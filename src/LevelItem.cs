/*
 * A level-select cell that finds its child parts by path on Awake, switches between locked and
 * unlocked views, and starts its level when the unlock button is clicked. A click sets the shared
 * mGameData.isAlreadyPress flag, so further clicks are ignored until the 0.1-second delayed action
 * runs. That action closes the current panel, opens the battle UI and builds the level, and 0.2
 * seconds later sets the game mode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LevelItem : MonoBehaviour {
    Button levelButton;
    public int id;
    GameObject lockObj;
    GameObject unLockObj;
    public Text unlockText;//unlock panel text
    Image BgImage;
    public bool ishide;
	static Action dc;
    private void Awake()
    {
        // Children are found by fixed names ("Image", "UnLock", "UnLock/Text", "Lock"), so
        // renaming them in the prefab makes Find return null and Awake throws.
        BgImage = transform.Find("Image").GetComponent<Image>();
        unlockText = transform.Find("UnLock/Text").GetComponent<Text>();
        levelButton = transform.Find("UnLock").GetComponent<Button>();
        lockObj = transform.Find("Lock").gameObject;
        unLockObj = transform.Find("UnLock").gameObject;
        levelButton.onClick.AddListener(OnLevelButtonClick);

    }

	public void HideItem()
    {
        ishide = true;
        BgImage.gameObject.SetActive(false);
        lockObj.SetActive(false);
        unLockObj.SetActive(false);
    }

    public void ShowItem()
    {
        ishide = false;
        BgImage.gameObject.SetActive(true);
        lockObj.SetActive(true);
        unLockObj.SetActive(true);
    }

    /// <summary>
    /// An index of 1 unlocks and 0 locks; any other value leaves the item as it was, and noPass is
    /// never read.
    /// </summary>
    public void OpenLock(int index,bool noPass=false)
    {
        if (index == 1)
        {
            levelButton.enabled = true;
            lockObj.SetActive(false);
            unLockObj.SetActive(true);

        }
        else if (index == 0)
        {
            levelButton.enabled = false;
            lockObj.SetActive(true);
            unLockObj.SetActive(false);
        }
    }
    /// <summary>
    /// Plays the level.
    /// </summary>
    void OnLevelButtonClick()
    {
        if (mGameData.isAlreadyPress)
            return;

        mGameData.isAlreadyPress = true;
        GameController._instance.mLogicScheduler.Schedule(() =>
        {
            SoundManager.Instance.PlayClickButtonAudio();
            PanelManager.instance.uIMusic.InitMusic();

            //关闭ui
            GameController._instance.pm.CloseCurrentPanel();

            //播放游戏
            GameController._instance.OpenUIBattle();
            // The builder is given id + 1 while currentLevel keeps the raw id; for example, id 4
            // builds level 5 and stores 4.
            GameController._instance.mapRoot.levelBuilder.OnInitLevelData(id + 1);
            mGameData.currentLevel = id;

            GameController._instance.mLogicScheduler.Schedule(() =>
            {
                mGameData.mGameModel = GameModel.LevelBattle;
			}, 0.2f, string.Empty);
            // The flag is cleared when the outer action runs, before the inner 0.2-second mode
            // change.
            mGameData.isAlreadyPress = false;
        }, 0.1F, string.Empty);
    }
}
