/*
 * Fills a broken wooden-box cell with a board object picked from the stage's rules by weighted
 * random choice, where each weight is the rule's targetNum.
 */
using UnityEngine;

/// <summary>
/// 木箱(当たり)が壊れたマスに、ステージの木箱ルールから重み付きで選んだ駒を置く。
/// 重みは各ルールの targetNum。ルールがなければ何もしない。
/// </summary>
public class WoodenBoxGenerater
{
	private PuzzleBoardManager m_BoardManager;
	private ClearTargetData[] m_Datas;

	public WoodenBoxGenerater(PuzzleBoardManager boardManager, ClearTargetData[] woodBoxDatas)
	{
		m_BoardManager = boardManager;
		m_Datas = woodBoxDatas;
	}

	/// <summary>
	/// index のマスに抽選した物を置く(駒が残っていれば置かない)
	/// </summary>
	public void Generater(int index)
	{
		if (m_BoardManager == null || m_Datas == null || m_Datas.Length <= 0)
		{
			return;
		}
		int total = 0;
		for (int i = 0; i < m_Datas.Length; i++)
		{
			total += Mathf.Max(0, m_Datas[i].targetNum);
		}
		if (total <= 0)
		{
			return;
		}
		// Example: weights 2, 0, 3 give a total of 5. A rand of 3 passes the first rule (3-2 = 1),
		// skips the zero weight, and picks the third because 1 < 3.
		int rand = Random.Range(0, total);
		ClearTargetData selected = m_Datas[0];
		for (int i = 0; i < m_Datas.Length; i++)
		{
			int weight = Mathf.Max(0, m_Datas[i].targetNum);
			if (rand < weight)
			{
				selected = m_Datas[i];
				break;
			}
			rand -= weight;
		}

		PuzzleSetting.BoardBitType bit = selected.targetData.boardBit;
		if (bit == PuzzleSetting.BoardBitType.None)
		{
			return;
		}
		// addLife is clamped to 0..9 and used as an offset from AddLife0, so 12 becomes AddLife0 +
		// 9.
		int addLife = Mathf.Clamp(selected.targetData.addLife, 0, 9);
		BoardObjectData data = new BoardObjectData(bit, PuzzleSetting.BoardBitType.ColorRandom, PuzzleSetting.BoardBitType.RotateDown, (PuzzleSetting.BoardBitType)((int)PuzzleSetting.BoardBitType.AddLife0 + addLife));
		if (PuzzleSetting.IsPieceCategory((int)bit))
		{
			// A piece is created only on an empty cell; the gimmicks below are placed whatever the
			// cell holds.
			if (m_BoardManager.GetPieceByIndex(index) == null)
			{
				m_BoardManager.CreatePiece(index, data, true);
			}
		}
		else
		{
			m_BoardManager.CreateGimic(index, bit, data);
		}
	}
}
