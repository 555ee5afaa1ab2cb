/*
 * Loads map characters by id from asset bundles, keeps them in a list, and places them from stage
 * location master data. UpdatePerfectCharaPos uses the world/area placement list if it has entries
 * and otherwise the list for the last played stage. Either way each entry goes through
 * CreateCharacter. CreateCharacter runs the LoadObject coroutine, initializes and records the
 * component, then calls back. LoadObject reuses a tracked instance unless force is set.
 * HideCharacter and DestroyCharacter find characters in the same list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// マップキャラクター管理クラス.
/// </summary>
public class CharacterManager : SingletonMonoBehaviour<CharacterManager>
{
	/// <summary>
	/// With charaId 7 this formats to "character/chara007"; D3 pads the id to three digits.
	/// </summary>
	private const string BUNDLE_FORMAT = "character/chara{0:D3}";
	private const string ASSET_NAME_FORMAT = "chara{0:D3}";
	private const string RESOURCE_PATH_FORMAT = "Character";
	/// <summary>
	/// Used as the sorting order for every character placed by UpdateCharaPos.
	/// </summary>
	private const int MAP_CHARACTER_LAYER = 6000;

	/// <summary>
	/// Lookups match on Data.Id, which MapCharacter.Init sets, and Find returns the first match.
	/// </summary>
	private List<MapCharacter> _characterList = new List<MapCharacter>();

	protected override void Initialize()
	{
		
	}

	protected override void Release()
	{

	}

	/// <summary>
	/// 最強状態のキャラ位置更新.
	/// </summary>
	public void UpdatePerfectCharaPos(int worldId, int areaId, int lastPlayStageId)
	{
		var charaLocationMaster = StageCharacterLocationMasterData.GetPerfectCharaPos(worldId, areaId);
		// An empty list is treated like a missing one, so the stage-based placement is used
		// instead.
		if (charaLocationMaster != null && charaLocationMaster.Count > 0)
		{
			UpdateCharaPos(charaLocationMaster);
		}
		else
		{
			UpdateCharaPos(lastPlayStageId);
		}
	}

	/// <summary>
	/// 最終クリアステージからの差分キャラ情報で位置更新.
	/// </summary>
	/// <param name="lastClearStageId">最終クリアステージ.</param>
	public void UpdateCharaPos(int lastClearStageId)
	{
		var charaLocationMaster = StageCharacterLocationMasterData.GetCharaPosInfo(lastClearStageId);
		UpdateCharaPos(charaLocationMaster);
	}

	/// <summary>
	/// 位置更新.
	/// </summary>
	/// <param name="charaLocationMaster">マスタ情報.</param>
	public void UpdateCharaPos(List<StageCharacterLocationMasterData> charaLocationMaster)
	{
		// No character is created or moved when there is no location data.
		if (charaLocationMaster == null || charaLocationMaster.Count == 0)
		{
			return;
		}

		foreach (var charaLocation in charaLocationMaster)
		{
			// Loading is asynchronous, so positioning happens in the callback, and each callback
			// uses the location entry of its own iteration.
			CreateCharacter(charaLocation.CharaId, (result, obj) =>
			{
				if (result)
				{
					obj.transform.SetParent(this.transform);
					obj.transform.position = new Vector3(charaLocation.Location.x, charaLocation.Location.y, -6.5f);
					obj.PlayWaitAnimationOnly();
					obj.SetSortingOrder(MAP_CHARACTER_LAYER);

					// ミッキーだけ強制的に左を向かせる.
					if (charaLocation.CharaName == CharaId.Mickey)
					{
						var scale = obj.transform.localScale;
						// Forcing the sign negative rather than flipping it gives the same result
						// if the character was already mirrored.
						scale.x = -Mathf.Abs(scale.x);
						obj.transform.localScale = scale;
					}
				}
			});
		}
	}

	public void CreateCharacter(int charaId, System.Action<bool, MapCharacter> callback, bool force = false)
	{
		StartCoroutine(LoadObject(charaId, (result, obj) =>
		{
			var mapCharacter = default(MapCharacter);
			if (result)
			{
				mapCharacter = obj.GetComponent<MapCharacter>();
				// A cached instance from LoadObject is already listed, so Init runs only on a
				// newly loaded object.
				if (!_characterList.Contains(mapCharacter))
				{
					mapCharacter.Init(charaId);
					_characterList.Add(mapCharacter);
				}
			}

			// On failure the callback receives false and a null character.
			if (callback != null)
			{
				callback(result, mapCharacter);
			}
		}, force));
	}

	private IEnumerator LoadObject(int charaId, System.Action<bool, GameObject> callback, bool force = false)
	{
		var chara = _characterList.Find((t) => { return t.Data.Id == charaId; } );
		// With force a new copy is loaded even when a character with this id is already tracked.
		if (!force && chara != null)
		{
			if (callback != null)
			{
				callback(true, chara.gameObject);
			}
			yield break;
		}

		var bundleName = string.Format(BUNDLE_FORMAT, charaId);
		var assetName = string.Format(ASSET_NAME_FORMAT, charaId);
		var resourceName = RESOURCE_PATH_FORMAT;

		while (!AssetBundleProcessor.IsExist)
		{
			yield return null;
		}
		while (!AssetBundleProcessor.GetInstance().IsPrepared)
		{
			yield return null;
		}

		yield return AppSystemManager.GetInstance().RegisterCoroutine(AssetBundleLoadHelper.GetInstance().LoadCoroutine<GameObject>(bundleName, assetName, resourceName, true, null,
			(obj, result) =>
			{
				if (obj != null)
				{
					// Strips the suffix Unity appends to the names of instantiated objects.
					obj.name = obj.name.Replace("(Clone)", string.Empty);
				}

				if (callback != null)
				{
					callback(result, obj);
				}
			}));
	}

	public void HideCharacter(int charaId)
	{
		var targetChara = _characterList.Find((t) => { return t.Data.Id == charaId; });
		if (targetChara != null)
		{
			targetChara.gameObject.SetActive(false);
		}
	}

	public void DestroyCharacter(int charaId)
	{
		var targetChara = _characterList.Find((t) => { return t.Data.Id == charaId; });
		if (targetChara != null)
		{
			_characterList.Remove(targetChara);
			GameObject.Destroy(targetChara.gameObject);
		}
	}
}
