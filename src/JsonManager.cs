/*
 * Loads a text asset from Resources and keeps the last one in a static field; JsonAnalysis has an
 * empty body.
 */
using UnityEngine;

public class JsonManager
{
	private static TextAsset jsonText;

	private static TextAsset GetTextAsset(string resPath)
	{
		jsonText = Resources.Load<TextAsset>(resPath);
		return jsonText;
	}

	public static void JsonAnalysis(string resPath)
	{
	}
}
