/*
 * A one-shot component placed in a skin prefab. On Awake it passes its inspector-set override
 * tables to each piece, board, mark and gimmick factory that exists, and its frame prefab and
 * sprites to the board frame creator if present. It then destroys its own game object.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スキン上書き工場
/// </summary>
public class SkinOverrideFactory : MonoBehaviour 
{
	[SerializeField]
	[Header("コマ上書き情報")]
	private FactoryObjectData[] m_PieceFactoryData;
	[SerializeField]
	[Header("盤面上書き情報")]
	private FactoryActivateData[] m_BoardFactoryData;
	[SerializeField]
	[Header("マーク上書き情報")]
	private MarkFactoryObjectData[] m_MarkFactoryData;
	[SerializeField]
	[Header("ギミック上書き情報")]
	private FactoryObjectData[] m_GimicFactoryData;

	[SerializeField]
	[Header("盤面フレーム元プレハブ")]
	protected GameObject m_BoardFrameSrcPrefab;                            // 盤面フレーム元プレハブ

	[SerializeField]
	[Header("盤面フレーム用画像")]
	private Sprite[] m_BoardFrameSprits = new Sprite[9];					// 周りの枠画像

	/// <summary>
	/// Awake
	/// </summary>
	private void Awake()
	{
		if (PieceFactory.Instance != null && m_PieceFactoryData != null)
		{
			// Each array is copied into a new list, so the factories receive lists separate from
			// these serialized arrays.
			PieceFactory.Instance.SetOverrideData(new List<FactoryObjectData>(m_PieceFactoryData));
		}
		if (BoardFactory.Instance != null && m_BoardFactoryData != null)
		{
			BoardFactory.Instance.SetOverrideData(new List<FactoryActivateData>(m_BoardFactoryData));
		}
		if (MarkFactory.Instance != null && m_MarkFactoryData != null)
		{
			MarkFactory.Instance.SetOverrideData(new List<MarkFactoryObjectData>(m_MarkFactoryData));
		}
		if (GimicFactory.Instance != null && m_GimicFactoryData != null)
		{
			GimicFactory.Instance.SetOverrideData(new List<FactoryObjectData>(m_GimicFactoryData));
		}

		if(SingletonMonoBehaviour<BoardFrameCreator>.IsExist)
		{
			SingletonMonoBehaviour<BoardFrameCreator>.GetInstance().SetOverrideData(m_BoardFrameSrcPrefab, m_BoardFrameSprits);
		}

		// Because the object destroys itself here, the overrides are applied once, when it wakes;
		// a factory that does not exist at that moment never receives them.
		Destroy(gameObject);
	}
}
