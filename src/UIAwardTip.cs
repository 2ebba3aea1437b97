/*
 * Reward popup: initAwardTip fills item slots with sprites and counts, and the OK button hands
 * closing the current panel and the click sound to GameController's logic scheduler.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIAwardTip : BaseView
{
    Button okButton;
    public Image[] ItemImages;
    public Text[] ItemText;
    public GameObject[] ItemObjs;
    void Awake()
    {
        okButton = transform.Find("OKButton").GetComponent<Button>();
        okButton.onClick.AddListener(delegate ()
        {
            GameController._instance.mLogicScheduler.Schedule(delegate
            {
                GameController._instance.pm.CloseCurrentPanel();
                SoundManager.Instance.PlayClickButtonAudio();
            }, mGameData.speed, string.Empty);
        });
    }

    public void initAwardTip(int itemNum, Sprite[] ItemSprite, int[] ItemNum)
    {
        Debug.LogError("init success");
        // Slots below itemNum are filled and shown, and the rest are hidden. For example, 3 slots
        // with itemNum 2 fills slots 0 and 1 and hides slot 2. ItemSprite, ItemNum, ItemImages and
        // ItemText must each have at least itemNum entries.
        for(int i = 0; i < ItemObjs.Length; i++)
        {
            if(i < itemNum)
            {
                ItemImages[i].sprite = ItemSprite[i];
                ItemText[i].text = ItemNum[i].ToString();
                ItemObjs[i].SetActive(true);
            }
            else
            {
                ItemObjs[i].SetActive(false);
            }
        }

    }
}
