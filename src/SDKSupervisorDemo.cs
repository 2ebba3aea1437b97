/*
 * Game-specific subclass of SDKSupervisor that registers itself as the static instance, keeps the
 * Purchaser from its GameObject and hooks the day-count callback before base initialisation runs.
 */
using CommonWorkFlow;
using CommonWorkFlow.SDKManager;
using SimpleJson;
using UnityEngine;

/// <summary>
/// 渠道包对接的对象，必须继承SDKSupervisor
/// </summary>
public class SDKSupervisorDemo : SDKSupervisor
{
    public static SDKSupervisorDemo _ins;
    public static Purchaser purchaser;

    /// <summary>
    /// SDK sample
    /// 这里一定不要为空，避免空引用带来的不必要Debug
    /// </summary>
    public override void InitSDKDemoInLoadingScreen()
    {
        purchaser = gameObject.GetComponent<Purchaser>();
        base.InitSDKDemoInLoadingScreen();
    }

    /// <summary>
    /// 为SDK初始化数据
    /// </summary>
    public override void initSupervisor() {
        // This must be set before base.initSupervisor, because the base's static event helpers
        // call SDKSupervisorDemo._ins.IsUseGameAnalytics.
        _ins = this;

        //统计玩家玩的时间一天以内
        CaculateDayAction = new Callback<int>((day) =>
        {
            CountPlayerLevel(day);
        });


       SetUmengKey( "UMENG_APP_KEY_PLACEHOLDER");


        
        Debug.LogError("SDKDemo override");

        base.initSupervisor();
    }
    public void ShowADS(int adType, int adPlace)
    {

        ShowADS(adType, adPlace, null);
    }
    public override void ShowADS(int adType, int adPlace,Callback isfinish)
    {
        base.ShowADS(adType, adPlace,isfinish);
    }
    public override void receivedAdMsg(JsonObject jobj)
    {
        base.receivedAdMsg(jobj);
    }
    //屏蔽插屏显示CD
    void loopAdsShowCD()
    {
        // Counts down from 30 once per second through the scheduler; when it reaches zero it
        // resets to 30 and allows a screen ad again.
        ScreenASDShowCD--;
        if (ScreenASDShowCD <= 0)
        {
            ScreenASDShowCD = 30;
            CanScreenASDShow = true;
        }
        else
        {
             GameController._instance.mLogicScheduler.Schedule(loopAdsShowCD,1, "loopAdsShowCD");
             
        }

    }
    public void CountPlayerLevel(int day)
    {
        // For day 3 and MaxLevel 12 this sends "Level_Return_3day:12"; it is dropped while
        // isInitSDK is false.
        GADesignEvent_NoKey("Level_Return_" + day + "day:"+ mGameData.MaxLevel);


    }
}
