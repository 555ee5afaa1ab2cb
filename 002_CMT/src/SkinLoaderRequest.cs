/*
 * Loads a skin prefab for an event asynchronously. Create resolves the skin folder from the event
 * type and id. Request clears the result fields and hands the LoadSkin coroutine to the app system
 * manager to run. Callers poll Done and then read Success and SkinObject.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// スキンローダーリクエスト
/// </summary>
public class SkinLoaderRequest
{
	/// <summary>
	/// ロード成功
	/// </summary>
	public bool Success;
	/// <summary>
	/// ロード終了
	/// </summary>
	public bool Done;
	/// <summary>
	/// スキンオブジへのリファレンス
	/// </summary>
	public GameObject SkinObject;

	/// <summary>
	/// This is a struct field, so calling InitPath on it updates the stored value in place.
	/// </summary>
	private SkinLoadPath LoadPathSetting = new SkinLoadPath();
	/// <summary>
	/// デフォルトかどうか
	/// </summary>
	public bool IsDefault { get { return LoadPathSetting.IsDefault; } }

	/// <summary>
	/// 生成
	/// </summary>
	public static SkinLoaderRequest Create()
	{
		return Create(SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType, SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId);
	}

	/// <summary>
	/// 生成
	/// </summary>
	public static SkinLoaderRequest Create(AppDefine.EventType eventType, int eventId)
	{
		var skinLoader = new SkinLoaderRequest();
		skinLoader.Init(eventType, eventId);
		return skinLoader;
	}

	private void Init(AppDefine.EventType eventType, int eventId)
	{
		LoadPathSetting.InitPath(eventType, eventId);
	}

	/// <summary>
	/// リクエスト
	/// </summary>
	public void Request(string prefab)
	{
		Success = false;
		Done = false;
		SkinObject = null;
		// The coroutine is only built here; it runs once the system manager registers it.
		var loader = LoadSkin(prefab);
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(loader);
	}

	/// <summary>
	/// スキンをロードする
	/// </summary>
	public IEnumerator LoadSkin(string prefab)
	{
		Log.i("SkinLoader LoadPrefab(" + LoadPathSetting.LoadPath + "/" + prefab + ")");
		var loader = new AssetBundleLoader();
		
		loader.Init(LoadPathSetting.LoadPath, prefab);
		
		while (loader.IsLoading)
		{
			// Waits one frame at a time until the asset bundle loader finishes.
			yield return null;
		}
		
		SkinObject = loader.LoadPrefab(prefab, false);
		yield return new WaitForEndOfFrame();
		
		if (SkinObject != null)
		{
			// Removes the "(Clone)" suffix so the object's name matches the prefab name.
			SkinObject.name = SkinObject.name.Replace("(Clone)", string.Empty);
		}
		
		// Both flags are set in the same step, so a caller that sees Done also sees the final
		// Success.
		Done = true;
		Success = SkinObject != null;
	}
}
