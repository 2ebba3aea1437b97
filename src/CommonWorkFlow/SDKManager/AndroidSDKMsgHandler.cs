/*
 * Bridges Unity and an Android Java SDK object. Outgoing calls go through InvokeSDKFunc, which
 * fetches the current activity, gets an SDK object from a static call and calls the named Java
 * method on it. Incoming messages arrive as JSON strings in ReceiveMessage and go to the callback
 * registered under the message's "function" field. The callback table is created in Awake via
 * init, so registrations must come after Awake.
 */
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;

namespace CommonWorkFlow.SDKManager
{
	public class AndroidSDKMsgHandler : MonoBehaviour, IinteractionEntity
	{
		public Dictionary<string, Callback<JsonObject>> _funcCollection;

		private void Awake()
		{
			init();
		}

		public void init()
		{
			_funcCollection = new Dictionary<string, Callback<JsonObject>>();
		}

		public void DeployFunc(string Funcname, params object[] args)
		{
			InvokeSDKFunc(Funcname, args);
		}

		public void DeployFunc(string Funcname, Callback<JsonObject> _cb, params object[] args)
		{
			InvokeSDKFunc(Funcname, args);
			// Each name can be registered only once: a second call with the same name still
			// invokes the SDK, but it logs an error and keeps the first callback.
			DeployReceiveFunc(Funcname, _cb);
		}

		public void DeployReceiveFunc(string Funcname, Callback<JsonObject> _cb)
		{
			if (!_funcCollection.ContainsKey(Funcname))
			{
				if (_cb != null)
				{
					_funcCollection.Add(Funcname, _cb);
				}
				else
				{
					Debug.LogError("-------------------  " + Funcname + "  配置方法的回调不能为空 -------------------");
				}
			}
			else
			{
				Debug.LogError("-------------------  " + Funcname + "  配置方法已存在 -------------------");
			}
		}

		public void InvokeSDKFunc(string Funcname, params object[] args)
		{
			using AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			using AndroidJavaObject currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity");
			using AndroidJavaClass abcClass = new AndroidJavaClass("com.f.a.b.c.abc");
			using AndroidJavaObject sdkLogic = abcClass.CallStatic<AndroidJavaObject>("aa", currentActivity);
			// args are passed unchanged as the Java method's arguments, and the using declarations
			// release every Java reference when the method returns.
			sdkLogic.Call(Funcname, args);
		}

		public void ReceiveMessage(string json)
		{
			JsonObject jobj = SimpleJson.SimpleJson.DeserializeObject<JsonObject>(json);
			// A message whose "function" name has no registered callback goes to the error branch,
			// which logs the raw json and the table size.
			string funcName = jobj.GetString("function");
			if (_funcCollection.ContainsKey(funcName))
			{
				if (_funcCollection[funcName] != null)
				{
					_funcCollection[funcName](jobj);
				}
				else
				{
					Debug.LogError("-------------------  该方法的回调 丢失 -------------------");
				}
			}
			else
			{
				Debug.LogError("-------------------  没有配置 该方法的回调  " + json + " Funcname " + funcName + " _funcCollection " + _funcCollection.Count + " -------------------");
			}
		}
	}
}
