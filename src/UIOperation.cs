/*
 * Switches the operation panel between two control modes and keeps the stored choice, the map's
 * mouse collider, the two guide animators and four buttons in step. Buttons 0 and 2 select mode 0
 * and mode 1, which are written to mGameData.currentOperation. Start replays the saved mode
 * through initOperation, so the panel opens showing the mode that was last chosen.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIOperation : BaseView {

    public Button[] operationButton;
    public Animator[] playerGuide;
    private GameObject mouseCollider;
    private HCTweenRectTranPosition operationTween;
    

    /// <summary>
    /// Caches the tween and the map's mouse collider before any handler runs, because Start and
    /// both click handlers depend on them.
    /// </summary>
    private void Awake() {
        operationTween = transform.Find("MovingBox").GetComponent<HCTweenRectTranPosition>();
        mouseCollider = GameController._instance.mapRoot.mouseCollider;        
        operationButton[0].onClick.AddListener(OnButton1Click);
        operationButton[2].onClick.AddListener(OnButton2Click);
    }

    private void Start() {
        initOperation();
    }

    /// <summary>
    /// Mode 0 turns the mouse collider off, shows buttons 1 and 2, and hides 0 and 3.
    /// OnButton2Click sets the mirror image for mode 1.
    /// </summary>
    private void OnButton1Click() {
        mouseCollider.SetActive(false);
        mGameData.currentOperation = 0;
        
        playerGuide[0].SetBool("anim1", true);
        playerGuide[1].SetBool("ainm2", false);
        operationButton[1].gameObject.SetActive(true);
        operationButton[0].gameObject.SetActive(false);
        operationButton[3].gameObject.SetActive(false);
        operationButton[2].gameObject.SetActive(true);
    }

    private void OnButton2Click() {
        mGameData.currentOperation = 1;
        mouseCollider.SetActive(true);      
        playerGuide[0].SetBool("anim1", false);
        playerGuide[1].SetBool("ainm2", true);
        operationButton[3].gameObject.SetActive(true);
        operationButton[2].gameObject.SetActive(false);
        operationButton[1].gameObject.SetActive(false);
        operationButton[0].gameObject.SetActive(true);
    }

    public void CloseOperationPanel() {
        SoundManager.Instance.PlayChangePanelAudio("shcklnch");
        GameController._instance.pm.CloseCurrentPanel();
    }

    public void OnHCTForOperation() {
        SoundManager.Instance.PlayChangePanelAudio("Pause");
        SoundManager.Instance.PlayClickButtonAudio();
        // Snapping to the Form position first makes each replay slide in from the same starting
        // point.
        operationTween.transform.position = operationTween.Form;
        operationTween.PlayForward();
    }

    public void initOperation() {
        if (mGameData.currentOperation == 0) {
            OnButton1Click();
        } else {
            OnButton2Click();
        }
    }
}
