/*
 * Restarts its Animator through Play(0) each time the object is enabled, and turns the object off
 * again when OnAnimatonFinish is called.
 */
using UnityEngine;

public class Animator_Effect_hide : MonoBehaviour {
    private Animator mAnim;

    private void Awake()
    {
        mAnim = GetComponent<Animator>();
        mAnim.StopRecording(); //获取播放的动画之前先停止动画的录制，否则动画不会自动播放
    }

    private void OnEnable()
    {
        mAnim.Play(0);
    }

    private void OnDisable()
    {
        gameObject.SetActive(false);
    }

    public void OnAnimatonFinish()
    {
        gameObject.SetActive(false);
    }
}
