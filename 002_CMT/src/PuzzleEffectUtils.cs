/*
 * Takes effect objects from the prefab list held by PuzzleAnimeDataList and places them under a
 * canvas. It also hands used objects back to that list for reuse, or destroys them when the list
 * is gone.
 */
using UnityEngine;

/// <summary>
/// 演出プレハブ一覧(PuzzleAnimeDataList.EffectList)からの演出の取り出しと返却
/// </summary>
public static class PuzzleEffectUtils
{
	/// <summary>
	/// 演出を取り出して canvasKind の下に置く(一覧がなければ null)
	/// </summary>
	public static GameObject Create(PieceEffectPrefabList.Ids prefabId, CanvasOrderList.CanvasKind canvasKind)
	{
		if (!SingletonMonoBehaviour<PuzzleAnimeDataList>.IsExist)
		{
			return null;
		}
		PieceEffectPrefabList effectList = SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList;
		GameObject obj = (effectList != null) ? effectList.CreateObject(prefabId) : null;
		if (obj != null)
		{
			CanvasOrderList.SetObjectParent(canvasKind, obj.transform, false);
		}
		return obj;
	}

	/// <summary>
	/// 演出を取り出して、その演出の部品 T を返す(T がない演出は捨てて null)
	/// </summary>
	public static T Create<T>(PieceEffectPrefabList.Ids prefabId, CanvasOrderList.CanvasKind canvasKind) where T : Component
	{
		GameObject obj = Create(prefabId, canvasKind);
		if (obj == null)
		{
			return null;
		}
		T component = obj.GetComponent<T>();
		if (component == null)
		{
			// The object is destroyed so an effect without T is not left on the canvas; the null
			// component is still returned.
			Object.Destroy(obj);
		}
		return component;
	}

	/// <summary>
	/// 使い終わった演出を一覧へ返す(一覧がなければ消す)
	/// </summary>
	public static void Cashe(PieceEffectPrefabList.Ids prefabId, GameObject obj)
	{
		// A null object is ignored.
		if (obj == null)
		{
			return;
		}
		if (SingletonMonoBehaviour<PuzzleAnimeDataList>.IsExist)
		{
			SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().EffectList.CasheObject(prefabId, obj);
		}
		else
		{
			Object.Destroy(obj);
		}
	}
}
