/*
 * Owns the UI canvas and is reached through a lazily created singleton. The first read of instance
 * instantiates the canvas prefab from Resources, switches it to screen-space-camera on the main
 * camera and takes its PanelManager. Awake registers itself as the instance and makes sure a
 * WindowSwitch sits on the same object, and every open and close call is passed on to that
 * WindowSwitch. Screens under the UI child are found by fixed path on first use and cached in
 * fields.
 */
using UnityEngine;

public class PanelManager : MonoBehaviour{

    private WindowSwitch windowswitch;
    private Transform mUITransform;

    public Transform UITransform
    {
        get
        {
            // If no child named UI exists, this stays null and the lookup repeats on every read.
            if (mUITransform == null)
            {
                mUITransform = transform.Find("UI");
            }
            return mUITransform;
        }
    }

    private static PanelManager mInstance;
    public static PanelManager instance {
        get {
            if (mInstance == null)
            {
                // For an active prefab, Instantiate runs Awake on its PanelManager, which already
                // sets mInstance; the lines below then settle on the same component or add one.
                GameObject obj = Instantiate(Resources.Load<GameObject>("Prefab/UI/Common/UI_Canvas"));
                obj.transform.SetAsLastSibling();
                obj.name = "UI_Canvas";
                Canvas canvas = obj.GetComponent<Canvas>();
                canvas.renderMode = RenderMode.ScreenSpaceCamera;
                // The camera tagged MainCamera is read only once, at creation; later camera
                // changes are not picked up.
                canvas.worldCamera = Camera.main;
                mInstance = obj.GetComponent<PanelManager>();
                if (mInstance == null)
                {
                    // AddComponent also runs Awake, so the WindowSwitch is attached in this path
                    // too.
                    mInstance = obj.AddComponent<PanelManager>();
                }
            }
            return mInstance;
        }
    }

    UIMain _uiMain;
    public UIMain uiMain
    {
        // Each screen getter looks up its child once and caches the component; the path must exist
        // under this object, or GetComponent is called on null and throws.
        get { if (_uiMain == null) { _uiMain = transform.Find("UI/UIMain").GetComponent<UIMain>(); } return _uiMain; }
    }

    UIBattle _uIBattle;
    public UIBattle uIBattle
    {
        get { if (_uIBattle == null) { _uIBattle = transform.Find("UI/UIBattle").GetComponent<UIBattle>(); } return _uIBattle; }
    }

    UISettelment _uISettelment;
    public UISettelment uISettelment
    {
        get { if (_uISettelment == null) { _uISettelment = transform.Find("UI/UISettelment").GetComponent<UISettelment>(); } return _uISettelment; }
    }

    UIShop _uIShop;
    public UIShop uIShop
    {
        get { if (_uIShop == null) { _uIShop = transform.Find("UI/UIShop").GetComponent<UIShop>(); } return _uIShop; }
    }

    UIMusic _uIMusic;
    public UIMusic uIMusic
    {
        get { if (_uIMusic == null) { _uIMusic = transform.Find("UI/UIMusic").GetComponent<UIMusic>(); } return _uIMusic; }
    }

    UILevelSelect _uILevelSelect;
    public UILevelSelect uILevelSelect
    {
        get { if (_uILevelSelect == null) { _uILevelSelect = transform.Find("UI/UILevelSelect").GetComponent<UILevelSelect>(); } return _uILevelSelect; }
    }

    UISetting _uISetting;
    public UISetting uISetting
    {
        get { if (_uISetting == null) { _uISetting = transform.Find("UI/UISetting").GetComponent<UISetting>(); } return _uISetting; }
    }

    UIOperation _uIOperation;
    public UIOperation uIOperation
    {
        get { if (_uIOperation == null) { _uIOperation = transform.Find("UI/UIOperation").GetComponent<UIOperation>(); } return _uIOperation; }
    }

    #region Mono

    private void Awake()
    { 
        // Whichever PanelManager wakes last becomes the instance; an earlier one is not destroyed.
        mInstance = this;
        windowswitch = this.gameObject.GetComponent<WindowSwitch>();
        if (windowswitch == null)
        {
            // Adding the WindowSwitch on demand keeps every open and close call below from hitting
            // a null switcher.
            windowswitch = this.gameObject.AddComponent<WindowSwitch>();
        }
    }

    #endregion

    #region Method 

    /********************************打开关闭面板的方法如下*********************************************/

    /// <summary>
    /// 打开面板
    /// </summary>
    public T OpenPanel<T>(string name, string path, OpenPanelType openType = OpenPanelType.Open_Mul, bool isNeedOcclusion = true, Transform parent = null, bool isdestory = false)  where T : BaseView
    {
        // Every argument is forwarded unchanged, and the view of type T that the switcher returns
        // is handed back to the caller.
        return  windowswitch.OpenWindow<T>(name, path, openType, isNeedOcclusion, parent, isdestory);

    }

    /// <summary>
    /// 关闭当前面板
    /// </summary>
    public void CloseCurrentPanel()
    {
        windowswitch.CloseCurrentWindow();
    }

    /// <summary>
    /// 关闭所有面板
    /// </summary>

    public void CloseAllPanel()
    {
        windowswitch.CloseAllWindow();
    }

    /// <summary>
    /// 关闭大厅以上面板
    /// </summary>
    public void CloseSomePanel()
    {
        windowswitch.CloseSomePanel(2);
    }
    #endregion
}
