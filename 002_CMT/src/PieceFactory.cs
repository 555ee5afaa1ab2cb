/*
 * Builds and recycles puzzle pieces through one scene-wide instance that Awake registers.
 * CreatePiece finds the prefab table entry whose BoardBit matches the request. It reuses the most
 * recently cached object of that kind, or has the table create a new one, then activates and
 * initializes the piece. CasheOrDestroyPiece does the reverse: a piece whose kind has a cache list
 * is pushed into it, and any other piece is served off. Before Awake or after OnDestroy, creation
 * returns null and released pieces are served off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PieceFactory : MonoBehaviour, PuzzleAnimeOverrideDataInterface
{
	/// <summary>
	/// Prefabテーブル
	/// </summary>
	[SerializeField]
	private FactoryObjectData[] m_prefabTable;

	/// <summary>
	/// キャッシュテーブル
	/// </summary>
	private Dictionary<int, List<BasePiece>> m_CasheObjects;
	
	/// <summary>
	/// PieceFactoryのインスタンスから本クラスを取得する為のもの
	/// </summary>
	private static PieceFactory m_Instance = null;

	public static PieceFactory Instance
	{
		get { return m_Instance; }
	}

	/// <summary>
	/// Piece生成
	/// </summary>
	public static BasePiece CreatePiece(int boardIndex, BoardObjectData boardInfo)
	{
		if (boardInfo == null)
		{
			return null;
		}

		if (m_Instance == null)
		{
			return null;
		}

		return m_Instance.LocalCreatePiece(boardIndex, boardInfo);
	}

	/// <summary>
	/// Piece生成(キューブはカラーランダム固定)
	/// </summary>
	public static BasePiece CreatePiece(int boardIndex, BasePiece.PieceColor col, PuzzleSetting.BoardBitType bit)
	{
		PuzzleSetting.BoardBitType bitColor = PuzzleSetting.BoardBitType.ColorRandom;

		// Colors before NoMatch map to a fixed board color flag; NoMatch and anything after it
		// leave the request as ColorRandom.
		if (col < BasePiece.PieceColor.NoMatch)
		{
			bitColor = BasePiece.GetBoardColorFlag(col);
		}

		return CreatePiece(boardIndex, new BoardObjectData(bit, bitColor));
	}

	/// <summary>
	/// Piece削除(一時キャッシュ or return)
	/// </summary>
	public static bool CasheOrDestroyPiece(BasePiece piece)
	{
		if (m_Instance == null)
		{
			// With no factory to cache into, the piece is served off and false is reported.
			if (piece != null)
			{
				piece.OnServed();
			}

			return false;
		}

		return m_Instance.LocalCasheOrDestroyPiece(piece);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		m_Instance = this;

		Initialize();

		// Disabling the component after setup stops Unity from calling its per-frame methods.
		enabled = false;
	}

	private void OnDestroy()
	{
		// Only the registered instance clears the cache and the static reference, so destroying a
		// second factory leaves the first one's registration in place.
		if (m_Instance == this)
		{
			Release();

			m_Instance = null;
		}
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	private void Initialize()
	{
		// An existing cache is kept, so repeat calls do not drop cached pieces.
		if (m_CasheObjects != null)
		{
			return;
		}

		Release();

		InitObjectCashe();
	}

	/// <summary>
	/// 解放
	/// </summary>
	private void Release()
	{
		if (m_CasheObjects != null)
		{
			m_CasheObjects.Clear();
			m_CasheObjects = null;
		}
	}

	/// <summary>
	/// オブジェクトCacheの初期化
	/// </summary>
	private void InitObjectCashe()
	{
		m_CasheObjects = new Dictionary<int, List<BasePiece>>();

		for (int i = 0, max = m_prefabTable.Length; i < max; ++i)
		{
			m_CasheObjects.Add((int)m_prefabTable[i].BoardBit, new List<BasePiece>());
		}
	}

	/// <summary>
	/// オーバーライドデータセット
	/// </summary>
	public void SetOverrideData(object ovrData)
	{
		if (ovrData == null)
		{
			return;
		}

		if (m_prefabTable == null)
		{
			return;
		}

		// The override data must be a List<FactoryObjectData>; any other type throws
		// InvalidCastException here.
		List<FactoryObjectData> factoryObjDataList = (List<FactoryObjectData>)ovrData;
		int prefabTableSize = m_prefabTable.Length;

		foreach (FactoryObjectData factoryObjData in factoryObjDataList)
		{
			if (factoryObjData == null)
			{
				continue;
			}

			PuzzleSetting.BoardBitType boardBit = factoryObjData.BoardBit;

			// An override is applied to every table entry with the same BoardBit, and null entries
			// in the list are skipped.
			for (int i = 0; i < prefabTableSize; ++i)
			{
				if (boardBit != m_prefabTable[i].BoardBit)
				{
					continue;
				}

				m_prefabTable[i].SetOverridePrefab(factoryObjData);
			}
		}
	}

	/// <summary>
	/// Piece生成(キューブはカラーランダム固定)
	/// </summary>
	private BasePiece LocalCreatePiece(int boardIndex, BoardObjectData boardInfo)
	{
		if (boardInfo == null)
		{
			return null;
		}

		PuzzleSetting.BoardBitType boardBit = boardInfo.BitType;

		// Only the first entry matching the requested BoardBit is used; if it yields no object the
		// loop breaks and null is returned.
		for (int i = 0, max = m_prefabTable.Length; i < max; ++i)
		{
			if (boardBit != m_prefabTable[i].BoardBit)
			{
				continue;
			}

			var obj = CreatePieceObject(m_prefabTable[i].BoardBit);

			if (obj == null)
			{
				break;
			}

			obj.SetActive(true);

			BasePiece piece = obj.GetComponent<BasePiece>();
			
			if (piece != null)
			{
				// A piece without a BasePiece component is not initialized and is returned as
				// null.
				piece.Initialize(boardIndex, boardInfo, BasePiece.PieceColor.RandomColor);
			}

			return piece;
		}

		return null;
	}

	/// <summary>
	/// ローカル処理：Piece削除(一時キャッシュ or return)
	/// </summary>
	private bool LocalCasheOrDestroyPiece(BasePiece piece)
	{
		if (piece == null)
		{
			return false;
		}

		// A non-negative cache index means the piece is already in a cache list, so it is not
		// added twice and true is returned.
		if (piece.GetCasheListIndex() >= 0)
		{
			return true;
		}

		int pieceKind = (int)piece.GetPieceKind;

		if (m_CasheObjects.ContainsKey(pieceKind))
		{
			piece.Push();
			// Example: with 3 pieces already cached, this one gets index 3, its slot after Add.
			piece.SetCasheListIndex(m_CasheObjects[pieceKind].Count);
			m_CasheObjects[pieceKind].Add(piece);

			return true;
		}

		piece.OnServed();

		return false;
	}

	/// <summary>
	/// Pieceオブジェクト作成
	/// </summary>
	private GameObject CreatePieceObject(PuzzleSetting.BoardBitType bit)
	{
		int pieceKind = (int)bit;

		if (m_CasheObjects.ContainsKey(pieceKind) == false)
		{
			return null;
		}

		List<BasePiece> list = m_CasheObjects[pieceKind];
		int count = list.Count;

		// Takes from the end of the list, so the remaining pieces keep valid indices; index -1
		// marks the piece as out of the cache before Pop is called.
		if (count > 0)
		{
			BasePiece cashe = list[count - 1];

			cashe.SetCasheListIndex(-1);
			list.RemoveAt(count - 1);
			cashe.Pop();
			
			return cashe.gameObject;
		}

		GameObject obj = null;

		// With nothing cached, every table entry is asked to create the kind and the first
		// non-null object is returned.
		for (int i = 0, max = m_prefabTable.Length; i < max; ++i)
		{
			obj = m_prefabTable[i].Create(bit);

			if (obj != null)
			{
				return obj;
			}
		}

		return null;
	}
}
