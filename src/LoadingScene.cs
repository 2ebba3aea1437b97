/*
 * Loads the Battle scene in the background while a slider climbs one percent per frame toward the
 * reported progress. When the bar is full it fades out the loading visuals and lets the scene
 * activate once the fade has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScene : MonoBehaviour
{
    private AsyncOperation asyncOperation; //异步对象
    private float loadingSpeed = 1; //场景切换速度
    private float percentage;
    public Slider mySlider;
    private Image Image;

    public HCTweenAlpha tweenAlpha;
    public SDKSupervisorDemo _SDk;

    public HCTweenAlpha tweenAlphaSilder;
    public HCTweenAlpha[] mHCTweenAlphas;

    void Awake()
    {

    }

    private void Start()
    {
        LoadButton();
    }


    private void LoadButton()
    {
        StartCoroutine(StartLoading());
    }

    IEnumerator StartLoading()
    {
        int displayProgress = 0;
        int toProgress = 0;

        AsyncOperation op = SceneManager.LoadSceneAsync("Battle");
        // With activation held back, Unity reports progress only up to 0.9. The loop waits for
        // that value, and the rest of the bar is filled by hand below.
        op.allowSceneActivation = false;
        while (op.progress < 0.9f)
        {
            toProgress = (int)(op.progress * 100);
            // Steps the shown value by one per frame, so the bar never jumps. For example, going
            // from 20 to a reported 45 takes 25 frames.
            while (displayProgress < toProgress)
            {
                ++displayProgress;
                SetLoadingPercentage(displayProgress);
                yield return new WaitForEndOfFrame();
            }
            yield return null;
        }

        toProgress = 100;
        while (displayProgress < toProgress)
        {
            ++displayProgress;
            SetLoadingPercentage(displayProgress);
            yield return new WaitForEndOfFrame();
        }
        tweenAlphaSilder.PlayForward();
        mHCTweenAlphas[0].PlayForward();
        mHCTweenAlphas[1].PlayForward();
        tweenAlpha.PlayForward();
        // Activation is allowed only when the last fade completes, so the scene switch happens
        // after the loading screen has faded out.
        tweenAlpha.OnComplete = () => { op.allowSceneActivation = true; };
    }

    private void SetLoadingPercentage(float displayProgress)
    {
        mySlider.value = displayProgress * 0.01f;
 

        // displayProgress rises by one from 0, so it equals 60 exactly once and the SDK is
        // initialised a single time during loading.
        if (displayProgress == 60)
        {

            _SDk.InitSDKDemoInLoadingScreen();
        }


    }

   

}
