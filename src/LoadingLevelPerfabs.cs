/*
 * Builds objects at startup into mGameData's shared pools: 2500 instances of the tileset's first
 * tile and 6 level-row layers, all parented to one off-screen holder kept across scene loads.
 * InitLevelInfo separately makes one numbered LevelItem per entry of the level config, but Start
 * doesn't call it.
 */
using GracesGames._2DTileMapLevelEditor.Scripts;
using SimpleJson;
using UnityEngine;

public class LoadingLevelPerfabs : MonoBehaviour
{
	private GameObject transChunk;

	public Tileset _tileset;

	private void Start()
	{
		transChunk = new GameObject();
		// Placing the holder 120 units to the left keeps the pooled objects out of view.
		transChunk.transform.position = Vector2.left * 120f;
		Object.DontDestroyOnLoad(transChunk);
		mGameData.levelItemPerfab = Resources.Load<GameObject>("Prefab/UI/HorizontalLayer");
		LoadingChunkPerfabs();
		LoadingLevelItems();
	}

	private void InitLevelInfo()
	{
		JsonArray jsonArray = SimpleJson.SimpleJson.DeserializeObject<JsonArray>(Resources.Load<TextAsset>("config/LevelPlist").text);
		GameObject original = Resources.Load<GameObject>("Prefab/UI/LevelItem");
		for (int i = 0; i < jsonArray.Count; i++)
		{
			GameObject gameObject = Object.Instantiate(original, Vector2.zero, Quaternion.identity);
			LevelItem levelItem = gameObject.GetComponent<LevelItem>();
			// Labels are 1-based, so entry 0 shows "1".
			levelItem.unlockText.text = (i + 1).ToString();
			gameObject.transform.SetParent(transform);
			gameObject.transform.localScale = Vector3.one;
			mGameData.levelItemlist.Add(levelItem);
		}
	}

	private void LoadingChunkPerfabs()
	{
		for (int i = 0; i < 2500; i++)
		{
			ChunkCollider chunk = Object.Instantiate(_tileset.Tiles[0], transChunk.transform).GetComponent<ChunkCollider>();
			// The local position is set to the holder's world position (-120,0), so each chunk
			// sits at (-240,0) in world space.
			chunk.transform.localPosition = transChunk.transform.position;
			mGameData.tempLoadingPool.Add(chunk);
		}
	}

	private void LoadingLevelItems()
	{
		for (int i = 0; i < 6; i++)
		{
			HorizontalLayer layer = Object.Instantiate(mGameData.levelItemPerfab, transChunk.transform).GetComponent<HorizontalLayer>();
			mGameData.tempLoadingLevelItemsPool.Add(layer);
		}
	}
}
