/*
 * Slides its transform's position from Form to To over duration on unscaled time: PlayForward goes
 * Form -> To, PlayReverse goes To -> Form.
 */
using UnityEngine;

public class HCTweenRectTranPosition : MonoBehaviour
{
    public Vector3 Form;            //起点
    public Vector3 To;              //终点
    public float duration = 0.3f;   //时长（秒）

    private float mTime;
    private bool mPlaying;
    private bool mForward;

    public void PlayForward()
    {
        this.Play(true);
    }

    public void PlayReverse()
    {
        this.Play(false);
    }

    private void Play(bool forward)
    {
        this.mForward = forward;
        this.mTime = 0;
        this.mPlaying = true;
        this.Sample(0);
    }

    void Update()
    {
        if (!this.mPlaying)
            return;
        // 暂停（timeScale = 0）时面板也要能动
        this.mTime += Time.unscaledDeltaTime;
        float t = this.duration > 0 ? Mathf.Clamp01(this.mTime / this.duration) : 1f;
        this.Sample(t);
        if (t >= 1f)
            this.mPlaying = false;
    }

    private void Sample(float t)
    {
        this.transform.position = this.mForward ? Vector3.Lerp(this.Form, this.To, t) : Vector3.Lerp(this.To, this.Form, t);
    }
}
