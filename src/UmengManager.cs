/*
 * Forwards app pause, resume and quit to Umeng Analytics, and survives scene loads through
 * DontDestroyOnLoad, so the forwarding covers the whole session.
 */
using UnityEngine;
using Umeng;
using CommonWorkFlow.SDKManager;

public class UmengManager : MonoBehaviour {

	void Awake() {
		DontDestroyOnLoad(transform.gameObject);
	}

 	/// <summary>
    /// 应用被停止的时候调用此方法
    /// </summary>
    /// <param name="isPause"></param>
	void OnApplicationPause(bool isPause) {	
		if (isPause)
			Analytics.onPause();
		else
			Analytics.onResume();
	}


	/// <summary>
    /// 应用退出的时候调用此方法
    /// </summary>
	void OnApplicationQuit() {
		Analytics.onKillProcess();
	}
}
