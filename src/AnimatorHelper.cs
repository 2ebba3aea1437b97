/*
 * Wraps one Animator so callers can play, reverse, rewind or pause a state by writing the float
 * parameter snSpeed before each Play call, and PlayingMode later reads the sign of that same
 * parameter back. The methods OnAnimationClipFinish and AnimationFunc1 take no arguments and
 * forward to the OnAnimationFinish and AnimationFunc_1 actions when a listener is set. Awake must
 * run before any other method, since every call goes through mAnimator.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
///  动画帮助类，
/// 
/// 用于控制Animotr动画，
/// 对animator的调用封装，使用时放在物体上使用，代替原来的animator 的一些功能
/// 使用时更方便，封装了以下功能
/// 播放动画
/// 逆时针反播放动画
/// 停止播放动画
/// 监听动画的两帧，创建动画时能监听一个消息
/// </summary>
public class AnimatorHelper : MonoBehaviour
{
    /// <summary>
    /// State name used by the overloads that take no name: AnimationPlay, AnimationPlayBack and
    /// AnimsToBeginStart.
    /// </summary>
    public string manimationName;
    private mAnimationStatue Statue;

    public UnityAction OnAnimationFinish;
    //动画监听函数1
    public UnityAction AnimationFunc_1;

    private Animator mAnimator;
    private AnimatorOverrideController overrideController;
    private AnimationClip currentClip;
    private AnimationEvent aEvent = new AnimationEvent();

    public mAnimationStatue animaStatue { get{ return Statue;}}
    public Animator CurentAnimator { get { return mAnimator; } }
    public AnimationClip CurrentClip { get { return currentClip; } }

    #region Mono

    private void Awake()
    {
       mAnimator= GetComponent<Animator>();
       overrideController = new AnimatorOverrideController();
       overrideController.runtimeAnimatorController = mAnimator.runtimeAnimatorController;
        // The animator starts paused, so PlayingMode reports Stop right after Awake until a play
        // method sets a speed.
        mAnimator.SetFloat("snSpeed", 0);

    }

    public void OnAnimationClipFinish() {
        // With no listener assigned this is a no-op rather than a null call.
        if (OnAnimationFinish != null)
            OnAnimationFinish();
    }

    public void AnimationFunc1()
    {
        if (AnimationFunc_1 != null)
            AnimationFunc_1();
    }

    public void AnimationPlay(string animationName) {
        mAnimator.SetFloat("snSpeed", 1);
        mAnimator.Play(animationName);
    }

    /// <summary>
    /// 播放动画（默认播放动画为自身的名称动画）
    /// </summary>
    public void AnimationPlay()
    {
        mAnimator.SetFloat("snSpeed", 1);
         mAnimator.Play(manimationName);
    }
    
    /// <summary>
    /// 逆时针播放动画
    /// </summary>
   public  void AnimationPlayBack()
    {
        mAnimator.SetFloat("snSpeed", -1f);
        mAnimator.Play(manimationName);
    }

    /// <summary>
    /// 设置动画播放到动画开始点（逆向播放）
    /// </summary>
    public void AnimsToBeginStart(string animationName)
    {
        mAnimator.SetFloat("snSpeed", -1);
        mAnimator.Play(animationName);
        // Update(0) evaluates the animator at once without advancing time, so the requested
        // state's pose is applied in this frame instead of on the next tick.
        mAnimator.Update(0);
    }
    public void AnimsToBeginStart()
    {
        mAnimator.SetFloat("snSpeed", -1);
        // Layer 0 and normalized time 0 are given explicitly, so with speed -1 the state sits at
        // its start point.
        mAnimator.Play(manimationName, 0, 0);
        mAnimator.Update(0);

    }

    /// <summary>
    ///暂停所有动画播放
    /// </summary>
    public void AnimatorStopALL()
    {
        mAnimator.SetFloat("snSpeed", 0);
    }

    /// <summary>
    ///停止动画播放到当前位置
    /// </summary>
    public void AnimatorStop(string animationName)
    {
        mAnimator.SetFloat("snSpeed", 0);
        // The named state is still made current, but with snSpeed at 0 it holds where it lands.
        mAnimator.Play(animationName);
    }

    /// <summary>
    /// 隐藏动画组件
    /// </summary>
    public void AnimatorHiddle()
    {
        // Only the component is disabled; the GameObject stays active and snSpeed keeps its last
        // value.
        mAnimator.enabled = false;
    }
    #endregion

    public mAnimationStatue PlayingMode()
    {
        // Only the sign counts: snSpeed 1 gives PlayForward, 0 gives Stop, and -1 gives PlayBack.
        if (mAnimator.GetFloat("snSpeed") > 0)
        {
            return mAnimationStatue.PlayForward;
        }
        else if (mAnimator.GetFloat("snSpeed") == 0)
        {
            return mAnimationStatue.Stop;
        }
        else
        {
            return mAnimationStatue.PlayBack;
        }
    }



}
