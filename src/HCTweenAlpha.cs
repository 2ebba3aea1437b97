/*
 * Fades the alpha of the Graphic on its object from -> to over duration on unscaled time, then
 * calls OnComplete (read when the fade ends, so it may be set right after PlayForward).
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HCTweenAlpha : MonoBehaviour
{
    public float from = 1f;
    public float to = 0f;
    public float duration = 0.5f;   //时长（秒）
    public Action OnComplete;       //结束回调

    private Graphic mGraphic;
    private float mTime;
    private bool mPlaying;

    public void PlayForward()
    {
        if (this.mGraphic == null)
            this.mGraphic = this.GetComponent<Graphic>();
        this.mTime = 0;
        this.mPlaying = true;
        this.SetAlpha(this.from);
    }

    void Update()
    {
        if (!this.mPlaying)
            return;
        this.mTime += Time.unscaledDeltaTime;
        float t = this.duration > 0 ? Mathf.Clamp01(this.mTime / this.duration) : 1f;
        this.SetAlpha(Mathf.Lerp(this.from, this.to, t));
        if (t < 1f)
            return;
        this.mPlaying = false;
        if (this.OnComplete != null)
            this.OnComplete();
    }

    private void SetAlpha(float alpha)
    {
        if (this.mGraphic == null)
            return;
        Color color = this.mGraphic.color;
        color.a = alpha;
        this.mGraphic.color = color;
    }
}
