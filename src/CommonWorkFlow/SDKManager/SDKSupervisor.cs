using UnityEngine;
using System;
using SimpleJson;
using System.Threading;
using System.Security.Cryptography.X509Certificates;

namespace CommonWorkFlow.SDKManager
{
    public class SDKSupervisor : MonoBehaviour, ISupervisorCore
    {

        #region 这边抄袭sdkDemo的

        protected AndroidSDKMsgHandler _androidSDKMsgHandler;
        protected bool m_ADSPlaying = false;
        protected bool m_HasBanner = false;
        protected bool m_HasScreenADS = false;
        protected bool m_HasVideoADS = false;
        protected int m_AdPlace = 0;

        public Callback<int> CaculateDayAction
        {
            set
            {
                _CaculateDayAction = value;
            }
        }

        public bool ADSPlaying
        {
            get { return m_ADSPlaying; }
            set { m_ADSPlaying = value; }
        }
        public bool HasBanner
        {
            get { return m_HasBanner; }
            set { m_HasBanner = value; }
        }
        public bool HasScreenADS
        {
            get { return m_HasScreenADS; }
            set { m_HasScreenADS = value; }
        }
        public bool HasVideoADS
        {
            get { return m_HasVideoADS; }
            set { m_HasVideoADS = value; }
        }
        public int AdPlace
        {
            get { return m_AdPlace; }
            set { m_AdPlace = value; }
        }
        protected int ScreenASDShowCD = 30;
        protected bool CanScreenASDShow = true;
        private string umengkey;
        public void SetUmengKey(string key)
        {
            umengkey = key;
        }
        #endregion
        /// <summary>
        /// 这个函数用于逻辑层与游戏数据信息交换
        /// 主要目的是统一逻辑入口
        /// </summary>
        public virtual void InitSDKDemoInLoadingScreen()
        {
            initSupervisor();
            DontDestroyOnLoad(gameObject);
        }
        public virtual void initSupervisor()
        {
            Debug.LogError("SDKDemo init");
            UserbirthDayInfor();
            sdkLogicInit();
            DeployPlatform();
            caculatePlayer7Day();
            initBT();
            DontDestroyOnLoad(gameObject);
		}

		public static void GADesignEvent(int levelID, params string[] strArgs)
        {
            if (levelID != -1)
            {
                if (mGameData.MaxLevel < 15)
                    return;
            }

            string strEnd = string.Empty;
            for (int i=0; i<strArgs.Length;i++)
            {
                if (i == 0)
                {
                    strEnd += strArgs[i];
                }
                else
                {
                    strEnd += ":"+strArgs[i];
                }

            }

            GameAnalyticsSDK.GameAnalytics.NewDesignEvent(strEnd);
        }
        private int isBT = -1;
        bool isCanShowADS = true;
        public virtual void DeployPlatform()
        {
#if UNITY_EDITOR
#else
			useFySDK = true;
            _androidSDKMsgHandler = gameObject.AddComponent<AndroidSDKMsgHandler>();
            DeployUsefullFunc();
			DeployStatistical();
			
#endif
        }
        public static bool isCurrentDay()
        {
            return PlayerPrefs.GetString("CurrentDay").Equals(getCurDayString());

        }
        public static string getCurDayString()
        {
            return DateTime.Now.ToString("yyyyMMdd");
        }
        public static bool isNewPlayer()
        {
            if (PlayerPrefs.GetString("birthDay") == getCurDayString())
            {
                return true;
            }

            return false;
        }

        protected bool useFySDK;
        protected static bool isInitSDK = false;
        private Callback _isfinish;
        private Callback<int> _CaculateDayAction;
        public virtual void DeployStatistical()
        {

            if (IsVerifySign())
            {

            }
            else
            {
                isInitSDK = true;  
            }

            if (isInitSDK)
            {
                if (IsUseUmeng())
                {
                    Umeng.Analytics.StartWithAppKeyAndChannelId(GetUmengAppKey(), GetUmengChannel());
                }
                if (IsUseGameAnalytics())
                {
                    GameAnalyticsSDK.GameAnalytics.Initialize(GetGameAnalyticsGamekey(), GetGameAnalyticsSecretkey());
                }
            }

        }
        private void UserbirthDayInfor()
        {
            if (PlayerPrefs.GetString("birthDay").Equals(string.Empty) || PlayerPrefs.GetString("birthDay") == null)
            {
                PlayerPrefs.SetString("birthDay", getCurDayString());
            }
            else
            {

            }
            if (isNewPlayer())
            {
                GameAnalyticsSDK.GameAnalytics.SetCustomDimension01("newPlayer");
            }
            else
            {
                GameAnalyticsSDK.GameAnalytics.SetCustomDimension01("oldPlayer");
            }
        }

        public virtual void caculatePlayer7Day()
        {
            int renturnDay = 0;
            string birthDay = PlayerPrefs.GetString("birthDay");

            if (isCurrentDay())
            {
                return;
            }

            DateTime birthDate = new DateTime(int.Parse(birthDay.Substring(0, 4)), int.Parse(birthDay.Substring(4, 2)),
                    int.Parse(birthDay.Substring(6, 2)));
            long birthStamp = CProj.TimeHelper.ConvertDateTimeInt(birthDate);
            long curStamp = CProj.TimeHelper.ConvertDateTimeInt(DateTime.Now);
            long shortStamp = curStamp - birthStamp;
            if (shortStamp <= 0)
            {
                //代表出问题了，不该生日小于现在其他错误的日期
                return;
            }
            if (shortStamp <= 24 * 60 * 60)
            {
                //代表在一天内出现的情况
                return;

            }
            int leftStamp = (int)(shortStamp - shortStamp % (24 * 60 * 60)) / (24 * 60 * 60);
            renturnDay = leftStamp;

            if (_CaculateDayAction != null)
            {
                _CaculateDayAction(renturnDay);
            }
            PlayerPrefs.SetString("CurrentDay", getCurDayString());
        }

    

        public static void GADesignEvent_NoKey(string strArgs)
        {
            if (!isInitSDK)
                return;
            NewDesignEvent(strArgs);
        }
        static void NewDesignEvent(string strEnd)
        {

            if (isTest())
            {
                Debug.LogError(strEnd + "   ----------测试数据-------------");
            }
            if (SDKSupervisorDemo._ins.IsUseGameAnalytics())
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent(strEnd);
            }

        }


        public static void GADesignEvent(string strArgs, float eventValue)
        {
            if (SDKSupervisorDemo._ins.IsUseGameAnalytics())
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent(strArgs, eventValue);
            }
        }


        #region 公用接口


        public virtual void DeployUsefullFunc()
        {
            _androidSDKMsgHandler.DeployReceiveFunc("receivedAdMsg", receivedAdMsg);
        }

        public void FBDataPurchase(float price, int state)
        {
            _androidSDKMsgHandler.DeployFunc("hh", "{\"type\":\"purchase\",\"price\":" + price + ",\"status\":" + state + "}");
        }
        public void FBDataLevel(int level)
        {
            _androidSDKMsgHandler.DeployFunc("hh", "{\"type\":\"level\",\"level\":\"" + level + "\"}");
        }
        public void FBDataTrutorial(int success)
        {
            _androidSDKMsgHandler.DeployFunc("hh", "{\"type\":\"trutorial\",\"success\":" + success + "}");
        }
        public void FBDataUnlock(int line)
        {
            _androidSDKMsgHandler.DeployFunc("hh", "{\"type\":\"unlock\",\"level\":" + line + "}");
        }
        public void Privacy()
        {
            _androidSDKMsgHandler.DeployFunc("showConsent");
        }

        public void UnlockForADS(string level)
        {
            _androidSDKMsgHandler.DeployFunc("ff", level);
        }

        public void RemoveADS()
        {
            JsonObject param = new JsonObject();
            param.Add("adType", 0);
            _androidSDKMsgHandler.DeployFunc("dd", param.ToString());
        }

        public virtual void ShowADS(int adType, int adPlace, Callback isfinish)
        {
            m_AdPlace = adPlace;
            _isfinish = isfinish;

            if (adType == 0){
                m_HasBanner = false;
            }else if (adType == 1){
                m_HasScreenADS = false;
                m_ADSPlaying = true;
            }else if (adType == 2){
                m_HasVideoADS = false;
                m_ADSPlaying = true;
            }
            if(_androidSDKMsgHandler != null)
            {
                if (adType == 0 || adType == 1)
                {
                    if (mGameData.watchADSTimes >= 5)
                    {
                        if (adType == 0)
                        {
                            m_HasBanner = false;
                        }
                        else
                        {
                            m_HasScreenADS = true; m_ADSPlaying = false;
                        }
                        return;
                    }
                }
                if(isTest())
                {
                    Debug.LogError("maxLevel is greater than 5 or 11,and WatchADSTimes less than 5, next cheak the CD");
                }

                if (adType == 1)
                {
                    if (isCD)
                    {
                        m_HasScreenADS = true;
                        m_ADSPlaying = false;
                        return;
                    }
                    else
                    {
                        if(isTest())
                        {
                            Debug.LogError("CD is success,now show the Screen ");
                        }
                        isCD = true;
                        GameController._instance.mLogicScheduler.Schedule(() =>
                        {
                            isCD = false;
                            Debug.Log("finish");
                        }, 0.1f * 60f * 20f, "waitScreenCD");
                                               _androidSDKMsgHandler.DeployFunc("cc", "{\"adType\":" + adType + ",\"adPlace\":" + adPlace + "}");
                    }
                }
                else
                {
              
       
                    _androidSDKMsgHandler.DeployFunc("cc", "{\"adType\":" + adType + ",\"adPlace\":" + adPlace + "}");
                }

               
       
            }
        }

        private bool isCD = false;
        public virtual void receivedAdMsg(JsonObject jobj)
        {
            int msgType = jobj.GetInt("msgType");
            int adType = jobj.GetInt("adType");
            switch (msgType)
            {
                case 0:      //check the AD is Exist or no
                    if (jobj.GetInt("hasAd").Equals(0))
                    {
                        SetADSState(adType, false);
                    }
                    else
                    {
                        SetADSState(adType, true);
                    }
                    break;
                case 1:     //give a reward to the player
                    if (jobj.GetInt("reward").Equals(0)){

                    }else
                    {
                        if (_isfinish != null)
                        {
                            _isfinish();
                        }
                        m_ADSPlaying = false;
                    }
                    break;
                case 2:     //check the ADS state, receive when the ads be closed.
                    if (jobj.GetInt("adPlayStatus").Equals(0))
                    {
                        m_ADSPlaying = false;
                        if (adType.Equals(1))
                        {
                            if (_isfinish != null)
                            {
                                _isfinish();
                            }
                        }
                    }
                    else
                    {

                    }
                    break;
            }
        }

        private void SetADSState(int adType, bool state)
        {
            switch (adType)
            {
                case 0:
                    m_HasBanner = state;
                    break;
                case 1:
                    m_HasScreenADS = state;
                    break;
                case 2:
                    m_HasVideoADS = state;
                    break;
            }
        }
        #endregion


        #region 基于Android

        private AndroidJavaClass player = null;
        private AndroidJavaObject currentActivity = null;
        private static AndroidJavaObject sdkLogic = null;
        private AndroidJavaObject sdkLogicInit()
        {
            player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass abcClass = new AndroidJavaClass("com.f.a.b.c.abc");
            sdkLogic = abcClass.CallStatic<AndroidJavaObject>("aa", currentActivity);

            GetConfigParam();

            return sdkLogic;
        }

        private void OnApplicationFocus(bool focus)
        {
            if (focus && sdkLogic != null)
            {
                sdkLogic.Call("jj");
            }
        }

        private void OnApplicationPause(bool pause)
        {
            if (pause && sdkLogic != null)
            {
                sdkLogic.Call("ii");
            }
        }

        public int GetNotchHeight()
        {
            if (sdkLogic != null)
            {
                return sdkLogic.Call<int>("nh");
            }

            return 0;
        }
        #endregion

        #region 不支持的平台的接口

        public static void ShowIOSAdvertisement(int adType, Callback finish)
        {

        }

        public void RewardVedioLoaded(string adsStr)
        {

        }

        public void RewardVedioFinished(string isFinish)
        {

        }

        public void RemoveBanner()
        {

        }

        public static void SharedApplication()
        {

        }

        public static void ShowConsent()
        {

        }

        #endregion

        public string CallCrossExtension()
        {
            return sdkLogic.Call<string>("ce");
        }

        private static JsonObject configParams = null;
        private static Callback _advertisementCallback;
        private string[] info;

        public void GetConfigParam()
        {
            if (configParams == null)
            {
                try
                {
                    string paramStr = null;
                    //params是配置字段，到google后台配置
                    paramStr = sdkLogic.Get<string>("params");

                    if (paramStr != null && !string.Empty.Equals(paramStr))
                    {
                        configParams = (JsonObject)SimpleJson.SimpleJson.DeserializeObject(paramStr);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }

        public bool IsShowReview()
        {
            bool retVal = true;

            if (configParams != null && configParams.ContainsKey("isShowReview") && configParams.GetInt("isShowReview") == 0)
            {
                retVal = false;
            }

            return retVal;
        }

        public string GetReviewUrl()
        {
            if (configParams != null)
            {
                return configParams.GetString("reviewUrl");
            }

            return null;
        }

        public bool IsUseUmeng()
        {
            bool retVal = false;

            if (configParams != null && configParams.GetInt("isUseUmeng") == 1)
            {
                retVal = true;
            }

            return retVal;
        }


        public string GetUmengAppKey()
        {
            if (configParams != null)
            {
                return configParams.GetString("umengAppkey");
            }

            return null;
        }


        public string GetUmengChannel()
        {
            if (configParams != null)
            {
                return configParams.GetString("umengChannel");
            }
            return string.Empty;
        }

        public bool IsUseGameAnalytics()
        {
            bool retVal = false;

            if (configParams != null && configParams.GetInt("isUseGameAnalytics") == 1)
            {
                retVal = true;
            }
            return retVal;
        }


        public string GetGameAnalyticsGamekey()
        {
            if (configParams != null)
            {
                return configParams.GetString("gameAnalyticsGamekey");
            }

            return null;
        }

        public string GetGameAnalyticsSecretkey()
        {
            if (configParams != null)
            {
                return configParams.GetString("gameAnalyticsSecretkey");
            }

            return null;
        }

        public bool IsVerifySign()
        {
            bool retVal = false;

            if (configParams != null && configParams.GetInt("isVerifySign") == 1)
            {
                retVal = true;
            }

            return retVal;
        }

        public bool IsShowPromo()
        {
            bool retVal = false;

            if (configParams != null && configParams.GetInt("isShowPromo") == 1)
            {
                retVal = true;
            }

            return retVal;
        }

        static int isCommonLog = -1;

        public static bool isTest()
        {
            try
            {
                if (isCommonLog == -1 )
                {
                    if(configParams!=null)
                    isCommonLog = configParams.GetInt("isCommonLog");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("get isCommonLog configParams error " + e.Message);
            }
            return isCommonLog == 1;
        }




        public static string GetTimeStamp()
        {
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds).ToString();
        }

        /// <summary>
        /// BT版本，查看参数
        /// </summary>
        const string HttpAddressBTConfig = "https://config.example/ctrlInterface";
        int reqBTFailTimes = 0;

        bool hasBTDir = false;
        string deviceId;
        string identifier;
        string productName;
        System.Threading.Timer configJobTimer;

        public void initBT()
        {
            configJobTimer = new Timer(GetBTConf, null, 2000, 5000);

            AndroidJavaClass jcEnvironment = new AndroidJavaClass("android.os.Environment");
            AndroidJavaObject jo = jcEnvironment.CallStatic<AndroidJavaObject>("getExternalStorageDirectory");

            AndroidJavaObject jfileObject = new AndroidJavaObject("java.io.File", jo, "/fy_bt");
            hasBTDir = jfileObject.Call<bool>("exists");

            identifier = Application.identifier;
            productName = Application.productName;

            GetDeviceId();

            if (string.IsNullOrEmpty(deviceId))
            {
                deviceId = SystemInfo.deviceUniqueIdentifier;
            }
        }

        public string GetDeviceId()
        {
            if (!string.IsNullOrEmpty(deviceId))
            {
                return deviceId;
            }

            deviceId = sdkLogic.Call<string>("de");

            return deviceId;
        }

        public bool IsShowBT()
        {
            return hasBTDir && isBT == 1 ? true : false;
        }

        public void GetBTConf(object a)
        {
            try
            {
                if (reqBTFailTimes >= 3 || isBT != -1)
                {
                    try
                    {
                        if (configJobTimer != null)
                        {
                            configJobTimer.Dispose();
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                    }
                    return;
                }

                // 发送Post请求
                JsonObject reqObj = new JsonObject();
                reqObj.Add("deviceId", deviceId);
                reqObj.Add("packageName", identifier);
                reqObj.Add("timestamp", GetTimeStamp());
                reqObj.Add("appName", productName);

                string signSb2 = reqObj.GetString("deviceId") + "_" + reqObj.GetString("packageName") + "_" + reqObj.GetString("appName") + "_" + reqObj.GetLong("timestamp") + "_SIGN_SALT_PLACEHOLDER";
                string sign = Md5(signSb2);
                reqObj.Add("sign", sign);

                string reqStr = EnReqStr(reqObj.ToString());

                string strBack = HttpPost(HttpAddressBTConfig, reqStr, 1000);
                if (string.IsNullOrEmpty(strBack))
                {
                    reqBTFailTimes++;

                    return;
                }

                try
                {
                    if (configJobTimer != null)
                    {
                        configJobTimer.Dispose();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }

                string deBackStr = DeRespStr(strBack);

                String backStr = deBackStr;

                if (!string.IsNullOrEmpty(backStr))
                {
                    //Json
                    JsonObject backObj = SimpleJson.SimpleJson.DeserializeObject<JsonObject>(backStr);

                    if (backObj != null)
                    {
                        int result = backObj.GetInt("result");

                        if (1 == result)
                        {
                            JsonObject cfgObj = backObj.GetJsonObject("config");

                            String cfgDeviceId = cfgObj.GetString("deviceId");
                            String cfgPackageName = cfgObj.GetString("packageName");
                            long cfgTimestamp = cfgObj.GetLong("timestamp");
                            int cfgIsBT = cfgObj.GetInt("isBT");
                            String cfgSign = cfgObj.GetString("sign");

                            String checkBackStr = cfgDeviceId + "_" + cfgPackageName + "_" +  cfgTimestamp + "_" + cfgIsBT + "_" + "SIGN_SALT_PLACEHOLDER";
                            String checkBackSign = Md5(checkBackStr);

                            if (!deviceId.ToLower().Equals(cfgDeviceId.ToLower()) || !identifier.ToLower().Equals(cfgPackageName.ToLower()) || !checkBackSign.ToLower().Equals(cfgSign.ToLower()))
                            {
                                //验签不通过
                                this.isBT = 0; 
                                return;
                            }

                            this.isBT = cfgIsBT;

                        }
                    }
                }

                IsShowBT();
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }

        private static bool CheckValidationResult(object sender, X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            if (certificate.Subject.Contains("config.example"))
            {
                if ("09BE3F6C0C4D4E4DB76170622FE8DE9C".Equals(certificate.GetSerialNumberString().ToUpper()))
                {
                    return errors == System.Net.Security.SslPolicyErrors.None;
                }

                return false;
            }

            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        public string HttpPost(string url, string data, int timeout)
        {
            try
            {
                System.Net.ServicePointManager.ServerCertificateValidationCallback =
                new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);

                System.Net.HttpWebRequest webReq = ((System.Net.HttpWebRequest)System.Net.WebRequest.Create(url));
                System.Text.Encoding enc = System.Text.Encoding.UTF8;
                byte[] postData = System.Text.Encoding.UTF8.GetBytes(data);

                // 将Post数据输入HttpWebRequest的请求data
                string retString = string.Empty;

                webReq.Method = "POST";
                webReq.ContentType = "application/x-www-form-urlencoded";
                webReq.ContentLength = postData.Length;
                webReq.Timeout = timeout;

                using (System.IO.Stream requestStream = webReq.GetRequestStream())
                {
                    requestStream.Write(postData, 0, postData.Length);
                }

                using (System.Net.HttpWebResponse resp = (System.Net.HttpWebResponse)webReq.GetResponse())
                {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(resp.GetResponseStream(), enc))
                    {
                        retString = sr.ReadToEnd();
                    }

                    return retString;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }

            return null;
        }

        #region BT系列加解密相关
        /// <summary>
          /// base64解码
          /// </summary>
        public static string Base64Decode (string str)
        {
            byte[] outputb = Convert.FromBase64String(str);
            return System.Text.Encoding.UTF8.GetString (outputb);  
        }
        public static string Base64Encode (string str)
        {

            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(str));
        }

        public string Md5(string value)
        {
            System.Security.Cryptography.MD5 md5Hasher = System.Security.Cryptography.MD5.Create();
            byte[] data = md5Hasher.ComputeHash(System.Text.Encoding.UTF8.GetBytes(value));
            System.Text.StringBuilder sBuilder = new System.Text.StringBuilder();

            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("X2"));
            }

            return sBuilder.ToString();
        }

        public string EnReqStr(string jsonStr)
        {
            try
            {
                string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

                System.Random rd = new System.Random();

                string prefix = string.Empty;

                for (int i = 0; i < 2; i++)
                {
                    int randomPos = rd.Next(0, 51);

                    prefix += chars.Substring(randomPos, 1);
                }

                return prefix + Base64Encode(jsonStr);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }

            return null;
        }

        public string DeRespStr(string str)
        {
            try
            {
                if (str != null && str.Length > 2)
                {
                    return Base64Decode(str.Substring(2));
                }
                else
                {
                    Debug.LogError("de error "+str);
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }

            return null;
        }
        #endregion
    }
}
