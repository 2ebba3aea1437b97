/*
 * Loads and saves player progress in PlayerPrefs as JSON strings, mirrored into static fields of
 * mGameData. DataLoadingAwake is the startup coroutine that fixes the order: player data, then the
 * daily ad counter, a re-save, one MlevelItem per level from the level builder's list, and finally
 * the per-level records that set lock flags from MaxLevel. LoadLevelStarInfo reads _LevelItems, so
 * it must run after that list is filled. Prop counts live in mGameData.DBPropNums and are written
 * back through SavePlayerData on every change.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;

public class DataManager : MonoBehaviour
{
	/// <summary>
	/// Filled with IDs 0..n-1 by DataLoadingAwake; because the list is static and only appended to,
	/// each further run appends another full set.
	/// </summary>
	public static List<MlevelItem> _LevelItems = new List<MlevelItem>();

	public IEnumerator DataLoadingAwake()
	{
		yield return new WaitForSeconds(0.3f);
		LoadPlayerData();
		LoadDateTime();
		yield return new WaitForEndOfFrame();
		// Saving right after loading writes the defaults LoadPlayerData built for a new player, so
		// "PlayerData" exists in PlayerPrefs from the first session.
		SavePlayerData();
		yield return new WaitForEndOfFrame();
		int length = GameController._instance.mapRoot.levelBuilder.LevelDBPlist.Count;
		for (int i = 0; i < length; i++)
		{
			_LevelItems.Add(new MlevelItem(i, true, false));
		}
		yield return new WaitForEndOfFrame();
		LoadLevelStarInfo();
		// MaxLevel was set by LoadPlayerData above; a value of 11 or more, e.g. 11, triggers
		// UnlockForADS("0").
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
		// The day is stored as yyyy/MM/dd text, and LoadDateTime compares these strings to detect
		// a new day.
		mGameData._currentDay = System.DateTime.Today.ToString("yyyy/MM/dd");
		PlayerPrefs.SetString("gameTime", mGameData._currentDay);
		PlayerPrefs.SetString("watchTimes", mGameData.watchADSTimes.ToString());
	}

	public static void LoadDateTime()
	{
		mGameData.SignInDay = System.DateTime.Now.ToString("yyyy/MM/dd");
		mGameData._currentDay = ((PlayerPrefs.GetString("gameTime") == null || PlayerPrefs.GetString("gameTime") == string.Empty) ? System.DateTime.Now.ToString("yyyy/MM/dd") : PlayerPrefs.GetString("gameTime"));
		// If no count was saved or the stored day string differs from today's, the ad count resets
		// to 0; otherwise the saved text is parsed, and int.Parse throws if it isn't a number. The
		// stored day isn't rewritten here, only by SaveDateTime.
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
		// Adds a record only for a level not yet present; the whole DBJdata object is then
		// written, so existing records stay as they were.
		if (!mGameData.DBJdata.ContainsKey(mGameData.currentLevel.ToString()))
		{
			JsonObject jsonObject = new JsonObject();
			jsonObject.Add("ID", mGameData.currentLevel);
			mGameData.DBJdata.Add(string.Empty + mGameData.currentLevel, jsonObject);
		}
		PlayerPrefs.SetString("JdataStar", mGameData.DBJdata.ToString());
	}

	public static void LoadLevelStarInfo()
	{
		// No saved records means a new player: one {"ID": id} record is made per level, every
		// level except ID 0 is locked, and MaxLevel is reset to 0.
		if (PlayerPrefs.GetString("JdataStar").Equals(string.Empty) || PlayerPrefs.GetString("JdataStar") == null)
		{
			mGameData.isNewPlayer = true;
			mGameData.DBJdata = new JsonObject();
			for (int i = 0; i < _LevelItems.Count; i++)
			{
				JsonObject jsonObject = new JsonObject();
				int id = _LevelItems[i].ID;
				mGameData.MaxLevel = 0;
				jsonObject.Add("ID", id);
				_LevelItems[i].islock = _LevelItems[i].ID != 0;
				mGameData.DBJdata.Add(id.ToString(), jsonObject);
			}
			PlayerPrefs.SetString("JdataStar", mGameData.DBJdata.ToString());
			return;
		}
		mGameData.isNewPlayer = false;
		mGameData.DBJdata = SimpleJson.SimpleJson.DeserializeObject<JsonObject>(PlayerPrefs.GetString("JdataStar"));
		// For a saved profile, missing level records are added in memory only, and each level
		// whose ID equals its index is unlocked up to MaxLevel; e.g. MaxLevel 3 unlocks levels 0–3
		// and locks 4 onward. A level that just got a new record keeps its initial lock flag.
		for (int j = 0; j < _LevelItems.Count; j++)
		{
			if (!mGameData.DBJdata.ContainsKey(_LevelItems[j].ID.ToString()))
			{
				JsonObject jsonObject = new JsonObject();
				jsonObject.Add("ID", _LevelItems[j].ID);
				mGameData.DBJdata.Add(string.Empty + _LevelItems[j].ID, jsonObject);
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
		// Copies the tracked mGameData fields into the JSON object before it is serialized.
		mGameData.DBPlayerData["MaxLevel"] = mGameData.MaxLevel;
		mGameData.DBPlayerData["GiftTime"] = mGameData.GiftTime;
		mGameData.DBPlayerData["aldreadyAccess"] = mGameData.aldreadyAccess;
		mGameData.DBPlayerData["aldreadySign"] = mGameData.aldreadySign;
		JsonObject propDB = mGameData.DBPlayerData.GetJsonObject("PropDB");
		// Prop keys are taken as "0", "1", … up to the dictionary's count, so with the two default
		// props this writes keys "0" and "1" into PropDB.
		for (int i = 0; i < mGameData.DBPropNums.Count; i++)
		{
			if (mGameData.DBPropNums.ContainsKey(i.ToString()))
			{
				propDB[i.ToString()] = mGameData.DBPropNums[i.ToString()];
			}
			else
			{
				propDB.Add(i.ToString(), 0);
			}
		}
		PlayerPrefs.SetString("PlayerData", mGameData.DBPlayerData.ToString());
	}

	public static void LoadPlayerData()
	{
		// New player: the defaults are built in memory, with each of the two props at count 2 in
		// DBPropNums; the stored PropDB stays empty until SavePlayerData fills it.
		if (PlayerPrefs.GetString("PlayerData").Equals(string.Empty) || PlayerPrefs.GetString("PlayerData") == null)
		{
			mGameData.DBPlayerData = new JsonObject();
			mGameData.DBPlayerData.Add("MaxLevel", 0);
			mGameData.DBPlayerData.Add("GiftTime", string.Empty);
			mGameData.DBPlayerData.Add("aldreadyAccess", string.Empty);
			mGameData.DBPlayerData.Add("aldreadySign", true);
			JsonObject propDB = new JsonObject();
			for (int i = 0; i < 2; i++)
			{
				// Dictionary.Add throws on an existing key, so this fill can run only once per
				// process.
				mGameData.DBPropNums.Add(string.Empty + i, 2);
			}
			mGameData.DBPlayerData.Add("PropDB", propDB);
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
				JsonObject propDB = mGameData.DBPlayerData.GetJsonObject("PropDB");
				// Only props "0" and "1" are read; a missing key counts as 0 and is added to
				// PropDB.
				for (int j = 0; j < 2; j++)
				{
					int value = 0;
					if (propDB.ContainsKey(j + string.Empty))
					{
						value = propDB.GetInt(j + string.Empty);
					}
					else
					{
						propDB.Add(string.Empty + j, 0);
						mGameData.DBPlayerData["PropDB"] = propDB;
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
		// The indexer throws KeyNotFoundException for an ID never loaded; every change is saved at
		// once.
		mGameData.DBPropNums[ID.ToString()] += AddNum;
		SavePlayerData();
	}

	public static void ReducePropNum(int ID, int ReduceNum)
	{
		mGameData.DBPropNums[ID.ToString()] -= ReduceNum;
		SavePlayerData();
	}

	public static void SavePlayerDataNormal()
	{
		// Saves only the date and the ad count, not the player data.
		SaveDateTime();
	}
}
