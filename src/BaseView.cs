/*
 * Base class for screens opened through PanelManager.OpenPanel. Enter and exit only toggle the
 * GameObject's active state, pause, resume and re-init are empty hooks for subclasses to override,
 * and DestroySelf removes the whole object.
 */
using UnityEngine;

public abstract class BaseView : MonoBehaviour {

    /// <summary>
    /// 进入窗口
    /// </summary>
    public virtual void OnEnter()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 退出窗口
    /// </summary>
    public virtual void OnExit()
    {
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// 打开窗口后，后台窗口执行
    /// </summary>
    public virtual void OnPause()
    {
    }

    /// <summary>
    /// 打开窗口，前台窗口执行
    /// </summary>
    public virtual void OnResume()
    {
    }
    public virtual void OnReInit() {}

    public void DestroySelf()
    {
        Destroy(gameObject);
    }
}
