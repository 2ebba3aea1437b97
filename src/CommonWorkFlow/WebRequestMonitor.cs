/*
 * Gets the current universal time by sending a GET request and reading the server's Date response
 * header. GetGMTUniversalTime passes its parsing step to baseRequset as the finish callback.
 * baseRequset runs the start callback, calls Error when the device has no network, and otherwise
 * starts the WebRequset coroutine, which reports through the callbacks it was given. The component
 * must be in a scene to run coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Globalization;

namespace CommonWorkFlow
{
	/// <summary>
	/// add WebRequestMonitor in scene before use(Instance is not empty) 
	/// </summary>
	public class WebRequestMonitor : MonoBehaviour
    {
		private UnityWebRequest _webRequest;                // a web requester
		private const string HttpAddressGoogle = "http://ip-api.com/json";
        private DateTime dt;

        //---------------------- web request test gmt ---------------------------//
        private IEnumerator WebRequset(string http, Callback netCb, Callback netCbError)                 
		{
			_webRequest = UnityWebRequest.Get(http);                                                               // pack a web request with the address 
			yield return _webRequest.SendWebRequest();                                                            // sending the request 

            // Only transport failures count as errors here; a response with an HTTP error status
            // still goes to netCb.
            if (!_webRequest.isNetworkError)                                                                        // not error 
			{
				if (_webRequest.isDone)                                                   // response already 
				{
					if (netCb != null)
						netCb();                                                          // send response callback to user
                }
				else
				{
                    if (netCbError != null)
                        netCbError();                                                    // net callback error 
					Debug.LogError("----------- Http 远程通信结束 系统错误 ---------------");
				}
			}
			else
			{
                if (netCbError != null)
                    netCbError();                                                        // net callback error 
                Debug.LogError("----------- 请求出错网络超时 系统错误 ---------------");
			}

		}
 
        //---------------------- web request base method ---------------------------//
        private void baseRequset(string http, Callback startWebRequset, Callback finishWebRequset, Callback Error) {

            if (startWebRequset != null)
                startWebRequset();                                                          // res start the request 

            // The start callback has already run, so an offline device gets start and then Error,
            // and no coroutine is started.
            if (Application.internetReachability == NetworkReachability.NotReachable)     // no net work , request nothing 
            {
                if (Error != null)
                    Error();
                Debug.LogError("该设备无网络连接");
                return;                                              
            }

            StartCoroutine(WebRequset(http, finishWebRequset, Error));

        }


        public void GetGMTUniversalTime( Callback startWebRequset, Callback<string> finishWebRequset, Callback Error) {

			baseRequset (HttpAddressGoogle, startWebRequset, ()=> {
				if (finishWebRequset != null) {
                    // The header is read from the shared _webRequest field, which holds whichever
                    // request was sent last; if the header is missing or empty, neither the result
                    // callback nor Error is called.
                    string date = _webRequest.GetResponseHeader("date");

					if (date != null && date != string.Empty) {
						DateTimeFormatInfo usDtfi = new DateTimeFormatInfo();
						usDtfi.ShortDatePattern = "EEE, d MMM yyyy HH:mm:ss 'GMT'";
						dt = Convert.ToDateTime (date, usDtfi);     // swith the format from http info 

						// The output is year/month/day/hour/minute/second without zero padding,
						// the hour on the 24-hour clock.
						string result = dt.ToUniversalTime().ToString("yyyy/M/d/H/m/s");	
						if (finishWebRequset != null)
							finishWebRequset (result);
					}
				}
			}, Error);

		}


	}
}
