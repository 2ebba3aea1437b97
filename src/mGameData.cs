/*
 * Global static state shared across the game: the loading pools filled by LoadingLevelPerfabs, the
 * saved JSON and progress fields that DataManager loads and writes, the battle flag read by
 * InputManager, and score and settings values. Apart from field defaults nothing sets itself up,
 * so DBJdata and DBPlayerData stay null until DataManager loads them.
 */
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;

public class mGameData
{
	public static List<ChunkCollider> tempLoadingPool = new List<ChunkCollider>();

	public static List<HorizontalLayer> tempLoadingLevelItemsPool = new List<HorizontalLayer>();

	public static List<LevelItem> levelItemlist = new List<LevelItem>();

	/// <summary>
	/// Reset to 0 by LoadDateTime when the stored day isn't today.
	/// </summary>
	public static int watchADSTimes;

	private static string _currentGems = "0";

	private static string _currentSignInTimes = "0";

	public static string SignInDay;

	public static string SignInTimer = string.Empty;

	public static Dictionary<string, string> gameDataDic = new Dictionary<string, string>();

	public static Dictionary<string, string> gameBattleWeight = new Dictionary<string, string>();

	public static Dictionary<string, string> languagesENDic = new Dictionary<string, string>();

	public static Dictionary<string, string> languagesCNDic = new Dictionary<string, string>();

	public static Dictionary<string, bool> DBBallPerfabs = new Dictionary<string, bool>();

	/// <summary>
	/// Prop counts keyed "0" and "1", filled by LoadPlayerData and changed through AddPropNum and
	/// ReducePropNum.
	/// </summary>
	public static Dictionary<string, int> DBPropNums = new Dictionary<string, int>();

	public static string _currentDay;

	/// <summary>
	/// Per-level records keyed by the level ID as text, each holding {"ID": id}.
	/// </summary>
	public static JsonObject DBJdata;

	public static JsonObject DBPlayerData;

	public static int MAXLEVELCOUNT;

	public static bool hasDropPoint = false;

	public static bool isFirst = true;

	public static Vector2 dropPoint = new Vector2(0f, -4f);

	public static Vector2 Origin = new Vector2(0f, -4f);

	public static Vector3 RefPoint;

	/// <summary>
	/// While this is false, InputManager raises no events.
	/// </summary>
	public static bool OnBattle = false;

	public static GameModel mGameModel = GameModel.UILevel;

	public static int CurrentBallPerfabs;

	public static int BallNum = 0;

	public static int squareScore;

	public static string gameResult = "victory";

	public static int successStars = 0;

	public static int TotalScore = 0;

	public static int CurrentScore = 0;

	/// <summary>
	/// Highest unlocked level index; LoadLevelStarInfo unlocks levels 0 through this value.
	/// </summary>
	public static int MaxLevel = 0;

	public static int currentLevel = 0;

	public static int gainScore = 0;

	public static int currentLives = 1;

	public static int currentSquareCount = 0;

	public static int currentOperation = 0;

	public static string language = "CN";

	public static Dictionary<string, string> currentLanguageDic;

	public static float speed = 0.2f;

	public static bool isAlreadyPress;

	public static GameObject levelItemPerfab = null;

	public static string GiftTime = string.Empty;

	public static bool aldreadySign = true;

	public static bool isHasAccess = false;

	public static bool aldreadyAccess = false;

	public static bool isNewPlayer;

	public static bool isPlayAdvertisement;

	/// <summary>
	/// Kept as a string and parsed on every read, so setting 25 stores "25" and reading returns 25.
	/// </summary>
	public static int CurrentGems
	{
		get
		{
			return int.Parse(_currentGems);
		}
		set
		{
			_currentGems = value.ToString();
		}
	}

	public static int CurrentSignInTimes
	{
		get
		{
			return int.Parse(_currentSignInTimes);
		}
		set
		{
			_currentSignInTimes = value.ToString();
		}
	}
}
