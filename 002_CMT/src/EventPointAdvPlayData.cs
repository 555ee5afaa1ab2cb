/*
 * Keeps played flags in PlayerPrefs keyed by id. Played stores 1, and IsPlayed checks for a value
 * above 0.
 */
using UnityEngine;

/// <summary>
/// イベント終了後も再生できるADVを再生できるかどうかのPlayData
/// </summary>
public class EventPointAdvPlayData
{
	public EventPointAdvPlayData()
	{
		
	}

	public static bool IsPlayed( string id)
	{
		Debug.LogError("IsPlayed:" + id);
		return PlayerPrefs.GetInt(id, 0) > 0;
	}	

	public static void Played( string id)
	{
		Debug.LogError("Save:" + id);
		PlayerPrefs.SetInt(id, 1);
	}	
}
