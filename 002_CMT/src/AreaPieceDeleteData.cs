using System.Collections.Generic;

/// <summary>
/// 範囲爆弾で消えるマス。m_BombIndexes[d] は中心から d 周目のマス(なければ null)。
/// </summary>
public class AreaPieceDeleteData
{
	public List<int[]> m_BombIndexes;
	public int m_TotalCount;
}
