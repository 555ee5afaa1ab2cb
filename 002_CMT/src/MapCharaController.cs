/*
 * Keeps one MapChara per Chara value. Each character is loaded from an asset bundle the first time
 * position data names it, and is then repositioned from stage progress data provided by MapTester.
 * allChara holds loaded characters. loadingChara holds the newest position info for loads still in
 * flight, which the load callback applies. Other methods start, stop, hide or restyle the loaded
 * characters.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MapCharaController : MonoBehaviour
{
	public enum Chara
	{
		Minnie,
		Mickey,
	}

	private Dictionary<Chara, MapChara> allChara = new Dictionary<Chara, MapChara>();
	private Dictionary<Chara, MapStageData.CharaPosInfo> loadingChara = new Dictionary<Chara, MapStageData.CharaPosInfo>();

	#region 更新処理
	public void UpdatePerfectCharaPos(int areaId, int lastClearStageId)
	{
		// Area-specific positions win; without them, positions come from the last cleared stage.
		List<MapStageData.CharaPosInfo> infos = MapTester.Instance.GetPerfectCharaPos(areaId);

		if (infos != null)
		{
			UpdateCharaPos(infos);
		}
		else
		{
			UpdateCharaPos(lastClearStageId);
		}
	}

	public void UpdateCharaPos(int lastClearStageID)
	{
		//アバター情報を取得し、それを再設置
		List< MapStageData.CharaPosInfo> info = MapTester.Instance.GetLastCharaPosInfo(lastClearStageID);
		UpdateCharaPos(info);
	}

	public void UpdateCharaPos(List<MapStageData.CharaPosInfo> info)
	{
		if (info == null || info.Count == 0)
		{
			return;
		}

		foreach (var data in info)
		{
			// The first sight of a character starts an async load; calls during that load replace the
			// positions it will apply, and later calls only move and reset the loaded character.
			if (loadingChara.ContainsKey(data.CharaName))
			{
				loadingChara[data.CharaName] = data;
			}
			else if (!allChara.ContainsKey(data.CharaName))
			{
				LoadChara(data);
			} else
			{
				// Reset order: bounds, home position, default animation, then any wait or walk is
				// stopped.
				allChara[data.CharaName].SetCharaPosInfo(data);
				allChara[data.CharaName].SetOriginalPos(data.WorldPos);
				allChara[data.CharaName].PlayAni(SpineAniController.Ani_Default);
				allChara[data.CharaName].StopAction();
			}
		}
	}

	public void PlayCharacterAction(MapChara.ActionType action)
	{
		foreach (var pair in allChara)
		{
			pair.Value.PlayAction(action);
		}
	}
	public void StopCharacterAction()
	{
		foreach (var pair in allChara)
		{
			pair.Value.StopAction();
		}
	}
	#endregion

	private void LoadChara(MapStageData.CharaPosInfo charaData)
	{
		string categoryPath = "Character";
		// The path is "Character/" followed by the enum name and "_map".
		string prefabPath = categoryPath + "/" + charaData.CharaName + "_map";
		loadingChara[charaData.CharaName] = charaData;

		SingletonBase<AssetBundleLoadHelper>.GetInstance().Load<GameObject>(prefabPath, AssetBundleLoadHelper.GetAssetNameFromPath(prefabPath), categoryPath, (data, result) =>
		{
			// Applies the newest info recorded while the load was running.
			MapStageData.CharaPosInfo latest;
			if (loadingChara.TryGetValue(charaData.CharaName, out latest))
			{
				charaData = latest;
			}
			// The pending entry is cleared even when the load fails, so a later UpdateCharaPos
			// starts a new load.
			loadingChara.Remove(charaData.CharaName);
			if (result)
			{
				GameObject newModel = data;
				newModel.name = newModel.name.Replace("(Clone)", string.Empty);
				var chara = newModel.GetComponent<MapChara>();
				chara.Init();
				chara.transform.SetParent(transform);
				// z is set to -6.5 before SetOriginalPos, which keeps the z it finds, so this
				// depth persists.
				chara.transform.position = new Vector3(chara.transform.position.x, chara.transform.position.y, -6.5f);
				chara.SetCharaPosInfo(charaData);
				chara.SetOriginalPos(charaData.WorldPos);
				chara.PlayAni(SpineAniController.Ani_Default);
				chara.StopAction();

				allChara[charaData.CharaName] = chara;
			}
		});
	}

	// 開始時のキャラを表示
	public void UpdateStartupChara(StartupCharaData data)
	{
		StartCoroutine(WaitLoadAndSetStartupChara(data));
	}

	private IEnumerator WaitLoadAndSetStartupChara(StartupCharaData data)
	{
		// Polls each frame until the load callback has stored this character.
		while(!allChara.ContainsKey(data.chara)){
			yield return null;
		}

		// Unity's equality treats a destroyed object as null, so this also waits while the stored
		// entry is destroyed.
		while (allChara[data.chara] == null)
		{
			yield return null;
		}

		// These three end-of-frame waits delay the override by three frames after the character
		// appears.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		GameObject chara = allChara[data.chara].gameObject;
		chara.transform.position = data.pos;
		chara.transform.localScale = data.scale;
		MeshRenderer renderer = chara.GetComponent<MeshRenderer>();
		// Moves the character's mesh onto the UI sorting layer with the given order.
		renderer.sortingLayerName = "UI";
		renderer.sortingOrder = data.order;
	}

	public void Hide(bool flag)
	{
		foreach (var kv in allChara)
		{
			// Destroyed entries are skipped, and characters still loading are not affected.
			if (kv.Value != null)
			{
				kv.Value.gameObject.SetActive(!flag);
			}
		}
	}
}
