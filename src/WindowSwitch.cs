/*
 * Manages UI panels as a navigation stack. OpenWindow<T> finds a panel under the UI root by name
 * or instantiates it from Resources. The private OpenWindow then pushes the current panel's name
 * onto preStack, hides that panel if the mode requires it, shows the new one and registers it by
 * name. CloseCurrentWindow reverses this: it hides the current panel, destroys it if flagged, and
 * restores the panel whose name it pops from the stack. A panel is shown or hidden through its
 * BaseView OnEnter/OnExit when it has one, and otherwise by activating its GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindowSwitch : MonoBehaviour {
    public static WindowSwitch instance;


    /// <summary>
    /// 存储打开的面板
    /// </summary>
    private Dictionary<string, PanelInfo> mPanelDic = new Dictionary<string, PanelInfo>();
    /// <summary>
    /// Panel named on top of preStack, or null.
    /// </summary>
    private PanelInfo prePanel = null;
    public PanelInfo curPanel = null;//记录打开的面板
    /// <summary>
    /// Names of panels opened before curPanel, with the most recent on top.
    /// </summary>
    private Stack<string> preStack;//打开面板的栈

    void Awake () {
        instance = this;
        preStack = new Stack<string>();
	}


    /// <summary>
    /// 打开新的面板
    /// </summary>
    public T OpenWindow<T>(
        string name, 
        string path,
        OpenPanelType openType = OpenPanelType.Open_Mul, 
        bool isNeedOcclusion = true, 
        Transform parent = null, 
        bool isdestory = false
        ) where T : BaseView
    {
        // parent defaults to the panel manager's UI root. The panel is looked up by name among its
        // direct children, so an existing instance is reused rather than loaded again.
        if (parent == null)
            parent = PanelManager.instance.UITransform;
        T ctrl = null;
        // 查找场景中是否存在指定打开的面板
        Transform tran = parent.Find(name);
        if (tran != null)
        {
            if (ctrl is BaseView)
            {
                Debug.Log("T is BaseCtrl");
            }
            else 
            {
                // For an existing panel, the T component is fetched but not added. If the object
                // lacks T, ctrl stays null and the panel is shown by toggling its GameObject.
                ctrl = tran.GetComponent<T>();
            }

            //将面板显示到最高层级
            tran.SetAsLastSibling();
            //关闭或者打开面板的处理
            OpenWindow(tran.gameObject, openType, isdestory, ctrl);
            if (ctrl != null)
            {
                ctrl.OnReInit();
            }
        }
        else
        {
            //动态打开新的窗体
            GameObject newPanel = Instantiate(Resources.Load(path)) as GameObject;
            // The as cast leaves newPanel null when the loaded asset isn't a GameObject. In that
            // case nothing opens and null is returned.
            if (newPanel != null)
            {
                //设置窗体的父节点
                //将面板显示到最高层级
                newPanel.transform.SetParent(parent, false);
                newPanel.name = name;
                newPanel.transform.SetAsLastSibling();

                if (ctrl is BaseView)
                {
                    Debug.Log("T is BaseCtrl");
                }
                else
                {
                    // A newly created panel always gets a T, either the prefab's own or one added
                    // here.
                    ctrl = newPanel.GetComponent<T>();
                    if (ctrl == null)
                    {
                        ctrl = newPanel.AddComponent<T>();
                    }
                }
                OpenWindow(newPanel, openType, isdestory, ctrl);

                if (ctrl != null)
                {
                    ctrl.OnReInit();
                }
            }
        }
        return ctrl;
    }


    /// <summary>
    /// Record of one opened panel: its name, object, open mode, whether closing destroys it, and
    /// its view. The view is null when the panel has no T component.
    /// </summary>
    public class PanelInfo
    {
        public string name;//面板名称
        public GameObject obj;//对象   
        public OpenPanelType type;//打开面板的方式
        public bool isDestory;
        public BaseView t;

        public PanelInfo()
        {
            name = string.Empty;
            obj = null;
            type = OpenPanelType.Open_Mul;
            isDestory = false;
            this.t = null;
        }
    }


    /// <summary>
    /// 显示指定界面并加入栈中
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="openType"></param>
    /// <param name="isDestory"></param>
    /// <param name="t"></param>
    private void OpenWindow(GameObject obj, OpenPanelType openType, bool isDestory, BaseView t)
    {
        // Decides what happens to the panel that was current. Open_Mul hides it and pushes its
        // name. Open_Single does the same, then trims the stack with ClearStack(true).
        // Open_NotDisable pushes it but leaves it showing, so the new panel overlays it.
        // Open_Single_WithFunction leaves the stack alone. Reopening the panel that is already
        // current pushes nothing.
        switch (openType)
        {
            case OpenPanelType.Open_Mul:
                if (curPanel != null)
                {
                    if (curPanel.name == obj.name) break;
                    prePanel = curPanel;
                    preStack.Push(prePanel.name);
                    ShowPanel(curPanel.t, false, curPanel.obj);
                }
                break;
            case OpenPanelType.Open_Single:
                if (curPanel != null)
                {
                    if (curPanel.name == obj.name) break;
                    prePanel = curPanel;
                    preStack.Push(prePanel.name);
                    ShowPanel(curPanel.t, false, curPanel.obj);
                }
                // ClearStack(true) pops names, including the one just pushed, down to a
                // BuildFuncPanel entry. Closing this panel then returns to that entry, or to
                // nothing if there is none.
                ClearStack(true);
                break;
            case OpenPanelType.Open_Single_WithFunction:

                break;
            case OpenPanelType.Open_NotDisable:
                if (curPanel != null)
                {
                    if (curPanel.name == obj.name) break;
                    prePanel = curPanel;
                    preStack.Push(prePanel.name);
                }
                break;
        }


        //显示新面板
        ShowPanel(t, true, obj);
        //实例化一个新面板对象
        curPanel = new PanelInfo();
        curPanel.name = obj.name;
        curPanel.obj = obj;
        curPanel.type = openType;
        curPanel.isDestory = isDestory;
        curPanel.t = t;
        // A fresh PanelInfo is built on every open, but the dictionary keeps the first one
        // registered under a name. A panel restored from the stack therefore carries the mode and
        // isDestory of its first open.
        if (!mPanelDic.ContainsKey(curPanel.name))
        {
            mPanelDic.Add(curPanel.name, curPanel);
        }
    }

    /// <summary>
    /// Shows and registers the panel, then immediately closes it. Closing hides it, or destroys it
    /// when isDestory is set, and pops the next name from the stack back into view with OnReInit.
    /// </summary>
    public void PreOpenWindow(
        GameObject obj,
        OpenPanelType openType,
        bool isDestory,
        BaseView t)
    {
        OpenWindow(obj, openType, isDestory, t);
        CloseCurrentWindow();
    }


    /// <summary>
    /// Same lookup and creation as OpenWindow&lt;T&gt;, but it goes through PreOpenWindow, so the
    /// panel ends up closed again. OnReInit is still called on its view afterwards, and nothing is
    /// returned.
    /// </summary>
    public void PerOpenWindow<T>(string name, string path, OpenPanelType openType = OpenPanelType.Open_Mul, Transform parent = null, bool isDestory = false) where T : BaseView
    {
        if (parent == null)
        {
            parent = PanelManager.instance.UITransform;
        }
        T ctrl = null;
        // 查找场景中是否存在指定打开的面板
        Transform tran = parent.Find(name);
        if (tran != null)
        {
            if (ctrl is BaseView)
            {
                Debug.Log("T is BaseCtrl");
            }
            else
            {
                ctrl = tran.GetComponent<T>();
            }

            //将面板显示到最高层级
            tran.SetAsLastSibling();
            //关闭或者打开面板的处理
            PreOpenWindow(tran.gameObject, openType, isDestory, ctrl);
            if (ctrl != null)
            {
                ctrl.OnReInit();
            }
        }
        else
        {
            //动态打开新的窗体
            GameObject newPanel = Instantiate(Resources.Load(path)) as GameObject;
            if (newPanel != null)
            {
                //设置窗体的父节点
                newPanel.transform.SetParent(parent, false);
                //设置窗体的名字
                newPanel.name = name;
                //将面板显示到最高层级
                newPanel.transform.SetAsLastSibling();

                if (ctrl is BaseView)
                {
                    Debug.Log("T is BaseCtrl");
                }
                else
                {
                    ctrl = newPanel.GetComponent<T>();
                    if (ctrl == null)
                    {
                        ctrl = newPanel.AddComponent<T>();
                    }
                }

                //关闭或者打开面板的处理
                PreOpenWindow(newPanel, openType, isDestory, ctrl);

                if (ctrl != null)
                {
                    ctrl.OnReInit();
                }
            }
        }
    }


    /// <summary>
    /// Closes up to count panels, two by default, and stops early once no panel is current. Each
    /// close restores the next panel from the stack, so count 2 steps back two levels.
    /// </summary>
    public void CloseSomePanel(int count = 2)
    {
        while (count > 0 && curPanel != null)
        {
            count--;
            CloseCurrentWindow();
        }


    }

    /// <summary>
    /// 退出栈里所有的窗口
    /// </summary>
    public void CloseAllWindow()
    {
        // Emptying the stack first leaves the close below no name to restore, so curPanel ends up
        // null.
        prePanel = null;
        preStack.Clear();
        CloseCurrentWindow();
    }

    /// <summary>
    /// 退出最近打开的窗口(主界面相关的情况下就是从本级出发)
    /// </summary>
    public void CloseCurrentWindow()
    {
        // Does nothing when no panel is open.
        if (curPanel == null)
            return;
        //关闭当前的
        ShowPanel(curPanel.t, false, curPanel.obj);
        // Only panels opened with isdestory are removed from mPanelDic and destroyed. Others stay
        // registered and hidden for reuse.
        if (curPanel.isDestory)
        {
            if (mPanelDic.ContainsKey(curPanel.name))
            {
                mPanelDic.Remove(curPanel.name);
            }
            Destroy(curPanel.obj);
            curPanel.obj = null;
            curPanel = null;
        }

        //显示历史叠窗
        string name = PopStack();
        // After the pop, prePanel follows whatever name is now on top.
        prePanel = GetPreObj();
        // An empty stack, or a name that was never registered, leaves curPanel null.
        if (!string.IsNullOrEmpty(name) && mPanelDic.ContainsKey(name))
        {
            curPanel = mPanelDic[name];

            //显示当前窗体
            ShowPanel(curPanel.t, true, curPanel.obj);
            //数据刷新处理
            BaseView v = curPanel.obj.GetComponent<BaseView>();
            // The restored panel is refreshed through OnReInit, using the BaseView found on its
            // GameObject rather than the stored view.
            if (v != null)
            {
                v.OnReInit();
            }
        }
        else
        {
            curPanel = null;
        }
    }

    // 显示或隐藏窗体
    private void ShowPanel(BaseView t, bool isShow, GameObject obj)
    {
        // A panel with a view controls its own visibility in OnEnter/OnExit. Only panels without a
        // view are toggled directly with SetActive.
        if (t != null)
        {
            if (isShow)
                t.OnEnter();
            else
                t.OnExit();
        }
        else
        {
            obj.SetActive(isShow);
        }
    }


    /// <summary>
    /// With saveBuilding, names are popped from the top until a BuildFuncPanel entry is reached;
    /// that entry stays and becomes prePanel. For example, A, BuildFuncPanel, C from bottom to top
    /// becomes A, BuildFuncPanel. An empty name clears the whole stack. Without saveBuilding the
    /// stack is cleared outright.
    /// </summary>
    private void ClearStack(bool saveBuilding)
    {
        if (saveBuilding)
        {
            string p_name = string.Empty;
            while (preStack != null && preStack.Count > 0)
            {
                p_name = preStack.Peek();

                if (!string.IsNullOrEmpty(p_name))
                {
                    if ("BuildFuncPanel" != p_name)
                    {
                        preStack.Pop();
                    }
                    else
                    {
                        if (mPanelDic.ContainsKey(p_name))
                        {
                            prePanel = mPanelDic[p_name];
                        }
                        else
                        {
                            prePanel = null;
                        }
                        break;
                    }
                }
                else
                {
                    prePanel = null;
                    preStack.Clear();
                    break;
                }
            }
        }
        else
        {
            prePanel = null;
            preStack.Clear();
        }
    }

    /// <summary>
    /// 将栈顶部的元素弹出
    /// </summary>
    /// <returns></returns>
    private string PopStack()
    {
        // Returns an empty string rather than throwing when the stack is empty.
        if (preStack != null && preStack.Count > 0)
        {
            return preStack.Pop();
        }
        else
        {
            return string.Empty;
        }
    }
    /// <summary>
    /// Looks up the panel named on top of the stack. An empty stack gives an empty name, which
    /// yields null unless a panel was registered under that name.
    /// </summary>
    private PanelInfo GetPreObj()
    {
        string name = PeekStack();
        if (mPanelDic.ContainsKey(name))
        {
            return mPanelDic[name];
        }
        else
        {
            return null;
        }
    }
    private string PeekStack()
    {
        if (preStack != null && preStack.Count > 0)
        {
            return preStack.Peek();
        }
        else
        {
            return string.Empty;
        }
    }







}
