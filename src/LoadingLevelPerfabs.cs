using GracesGames._2DTileMapLevelEditor.Scripts;
using SimpleJson;
using UnityEngine;
using UnityEngine.UI;

public class LoadingLevelPerfabs : MonoBehaviour
{
	private GameObject transChunk;

	public Tileset _tileset;

	private void Start()
	{
		transChunk = new GameObject();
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
			LevelItem component = gameObject.GetComponent<LevelItem>();
			Text unlockText = component.unlockText;
			unlockText.text = (i + 1).ToString();
			gameObject.transform.SetParent(base.transform);
			gameObject.transform.localScale = Vector3.one;
			mGameData.levelItemlist.Add(component);
		}
	}

	private void LoadingChunkPerfabs()
	{
		for (int i = 0; i < 2500; i++)
		{
			ChunkCollider component = Object.Instantiate(_tileset.Tiles[0], transChunk.transform).GetComponent<ChunkCollider>();
			component.transform.localPosition = transChunk.transform.position;
			mGameData.tempLoadingPool.Add(component);
		}
	}

	private void LoadingLevelItems()
	{
		GameObject levelItemPerfab = mGameData.levelItemPerfab;
		for (int i = 0; i < 6; i++)
		{
			HorizontalLayer component = Object.Instantiate(levelItemPerfab, transChunk.transform).GetComponent<HorizontalLayer>();
			mGameData.tempLoadingLevelItemsPool.Add(component);
		}
	}
}
