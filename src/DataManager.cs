using System.Collections;
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;

public class DataManager : MonoBehaviour
{
	public static List<MlevelItem> _LevelItems = new List<MlevelItem>();

	public IEnumerator DataLoadingAwake()
	{
		yield return new WaitForSeconds(0.3f);
		LoadPlayerData();
		LoadDateTime();
		yield return new WaitForEndOfFrame();
		SavePlayerData();
		yield return new WaitForEndOfFrame();
		int length = GameController._instance.mapRoot.levelBuilder.LevelDBPlist.Count;
		for (int i = 0; i < length; i++)
		{
			_LevelItems.Add(new MlevelItem(i, true, false));
		}
		yield return new WaitForEndOfFrame();
		LoadLevelStarInfo();
		if (mGameData.MaxLevel >= 11)
		{
			SDKSupervisorDemo._ins.UnlockForADS("0");
		}
	}

	private void Start()
	{
	}

	public static void SaveDateTime()
	{
		mGameData._currentDay = System.DateTime.Today.ToString("yyyy/MM/dd");
		PlayerPrefs.SetString("gameTime", mGameData._currentDay);
		PlayerPrefs.SetString("watchTimes", mGameData.watchADSTimes.ToString());
	}

	public static void LoadDateTime()
	{
		mGameData.SignInDay = System.DateTime.Now.ToString("yyyy/MM/dd");
		mGameData._currentDay = ((!(PlayerPrefs.GetString("gameTime") != null) || !(PlayerPrefs.GetString("gameTime") != string.Empty)) ? System.DateTime.Now.ToString("yyyy/MM/dd") : PlayerPrefs.GetString("gameTime"));
		if (PlayerPrefs.GetString("watchTimes") == null || PlayerPrefs.GetString("watchTimes") == string.Empty || mGameData._currentDay != mGameData.SignInDay)
		{
			mGameData.watchADSTimes = 0;
		}
		else
		{
			mGameData.watchADSTimes = int.Parse(PlayerPrefs.GetString("watchTimes"));
		}
	}

	public static void SaveSuccessStars()
	{
		if (mGameData.DBJdata.ContainsKey(mGameData.currentLevel.ToString()))
		{
			JsonObject jsonObject = mGameData.DBJdata.GetJsonObject(mGameData.currentLevel.ToString());
		}
		else
		{
			JsonObject jsonObject = new JsonObject();
			jsonObject.Add("ID", mGameData.currentLevel);
			mGameData.DBJdata.Add(string.Empty + mGameData.currentLevel, jsonObject);
		}
		PlayerPrefs.SetString("JdataStar", mGameData.DBJdata.ToString());
	}

	public static void LoadLevelStarInfo()
	{
		if (PlayerPrefs.GetString("JdataStar").Equals(string.Empty) || PlayerPrefs.GetString("JdataStar") == null)
		{
			mGameData.isNewPlayer = true;
			mGameData.DBJdata = new JsonObject();
			for (int i = 0; i < _LevelItems.Count; i++)
			{
				JsonObject jsonObject = new JsonObject();
				int iD = _LevelItems[i].ID;
				int currentLevel = mGameData.currentLevel;
				mGameData.MaxLevel = 0;
				jsonObject.Add("ID", iD);
				_LevelItems[i].islock = ((_LevelItems[i].ID != 0) ? true : false);
				mGameData.DBJdata.Add(iD.ToString(), jsonObject);
			}
			PlayerPrefs.SetString("JdataStar", mGameData.DBJdata.ToString());
			return;
		}
		mGameData.isNewPlayer = false;
		JsonObject jsonObject2 = SimpleJson.SimpleJson.DeserializeObject<JsonObject>(PlayerPrefs.GetString("JdataStar"));
		mGameData.DBJdata = jsonObject2;
		for (int j = 0; j < _LevelItems.Count; j++)
		{
			if (!mGameData.DBJdata.ContainsKey(_LevelItems[j].ID.ToString()))
			{
				JsonObject jsonObject3 = new JsonObject();
				jsonObject3.Add("ID", _LevelItems[j].ID);
				mGameData.DBJdata.Add(string.Empty + _LevelItems[j].ID, jsonObject3);
			}
			else if (j == _LevelItems[j].ID)
			{
				if (j <= mGameData.MaxLevel)
				{
					_LevelItems[j].islock = false;
				}
				else if (j > mGameData.MaxLevel)
				{
					_LevelItems[j].islock = true;
				}
			}
		}
	}

	public static void SavePlayerData()
	{
		mGameData.DBPlayerData["MaxLevel"] = mGameData.MaxLevel;
		mGameData.DBPlayerData["GiftTime"] = mGameData.GiftTime;
		mGameData.DBPlayerData["aldreadyAccess"] = mGameData.aldreadyAccess;
		mGameData.DBPlayerData["aldreadySign"] = mGameData.aldreadySign;
		JsonObject jsonObject = mGameData.DBPlayerData.GetJsonObject("PropDB");
		for (int i = 0; i < mGameData.DBPropNums.Count; i++)
		{
			if (mGameData.DBPropNums.ContainsKey(i.ToString()))
			{
				jsonObject[i.ToString()] = mGameData.DBPropNums[i.ToString()];
			}
			else
			{
				jsonObject.Add(i.ToString(), 0);
			}
		}
		PlayerPrefs.SetString("PlayerData", mGameData.DBPlayerData.ToString());
	}

	public static void LoadPlayerData()
	{
		if (PlayerPrefs.GetString("PlayerData").Equals(string.Empty) || PlayerPrefs.GetString("PlayerData") == null)
		{
			mGameData.DBPlayerData = new JsonObject();
			mGameData.DBPlayerData.Add("MaxLevel", 0);
			mGameData.DBPlayerData.Add("GiftTime", string.Empty);
			mGameData.DBPlayerData.Add("aldreadyAccess", string.Empty);
			mGameData.DBPlayerData.Add("aldreadySign", true);
			JsonObject jsonObject = new JsonObject();
			for (int i = 0; i < 2; i++)
			{
				mGameData.DBPropNums.Add(string.Empty + i, 2);
			}
			mGameData.DBPlayerData.Add("PropDB", jsonObject);
		}
		else
		{
			mGameData.DBPlayerData = SimpleJson.SimpleJson.DeserializeObject<JsonObject>(PlayerPrefs.GetString("PlayerData"));
			if (mGameData.DBPlayerData.ContainsKey("MaxLevel"))
			{
				mGameData.MaxLevel = mGameData.DBPlayerData.GetInt("MaxLevel");
			}
			if (mGameData.DBPlayerData.ContainsKey("GiftTime"))
			{
				mGameData.GiftTime = mGameData.DBPlayerData.GetString("GiftTime");
			}
			if (mGameData.DBPlayerData.ContainsKey("aldreadyAccess"))
			{
				mGameData.aldreadyAccess = mGameData.DBPlayerData.GetBoolean("aldreadyAccess");
			}
			if (mGameData.DBPlayerData.ContainsKey("aldreadySign"))
			{
				mGameData.aldreadySign = mGameData.DBPlayerData.GetBoolean("aldreadySign");
			}
			if (mGameData.DBPlayerData.ContainsKey("PropDB"))
			{
				JsonObject jsonObject2 = mGameData.DBPlayerData.GetJsonObject("PropDB");
				for (int j = 0; j < 2; j++)
				{
					int value = 0;
					if (jsonObject2.ContainsKey(j + string.Empty))
					{
						value = jsonObject2.GetInt(j + string.Empty);
					}
					else
					{
						jsonObject2.Add(string.Empty + j, 0);
						mGameData.DBPlayerData["PropDB"] = jsonObject2;
					}
					mGameData.DBPropNums.Add(j + string.Empty, value);
				}
			}
		}
	}

	private void Update()
	{
	}

	public static void AddPropNum(int ID, int AddNum)
	{
		int num = mGameData.DBPropNums[ID.ToString()];
		num += AddNum;
		mGameData.DBPropNums[ID.ToString()] = num;
		SavePlayerData();
	}

	public static void ReducePropNum(int ID, int AddNum)
	{
		int num = mGameData.DBPropNums[ID.ToString()];
		num -= AddNum;
		mGameData.DBPropNums[ID.ToString()] = num;
		SavePlayerData();
	}

	public static void SavePlayerDataNormal()
	{
		SaveDateTime();
	}
}
