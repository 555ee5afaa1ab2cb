/*
 * Picks which bomb bonus pieces to spawn as the score rises. Init splits the group master data
 * into ordered score thresholds plus a final loop group, and indexes the per-piece weight rows by
 * group_id. UpdateScoreTable then uses the score to choose the active weight rows, the spawn count
 * and the next targetScore. Init must run first. After that, CheckScore is called with the current
 * score, and SpownPiece draws pieces from whatever table is active.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BomeBonusSpown
{
    List<InfinityBomeBonusGroupMasterData> m_BomeBonusGroup;
    List<InfinityBomeBonusPerMasterData> m_BomeBonusPer;
    Dictionary<int, List<InfinityBomeBonusPerMasterData> > m_BomePerGroupDictionary;

    private InfinityBomeBonusGroupMasterData m_BomeBonusOld;
    /// <summary>
    /// Last entry of the group master data. It is taken out of m_BomeBonusGroup and reused as a
    /// repeating score interval once every threshold has been passed.
    /// </summary>
    private InfinityBomeBonusGroupMasterData m_BomeBonusLoop;
    private int targetScore;

	/// <summary>
	/// Subtracts weights one entry at a time until n falls inside an entry. For example, weights
	/// 10, 30, 60 with n = 35 give 35 - 10 = 25 &lt; 30, so index 1 is chosen. If no entry matches,
	/// it returns 0.
	/// </summary>
	public int WeightedPick(List<InfinityBomeBonusPerMasterData> pArray, int Length) {
		// 重みの合計を求める
		int total_weight = 0;
		int result = 0;
		for (int i = 0; i < Length; i++) {
			total_weight += pArray[i].spown_per;
		}
		// 合計値内からランダムに選択
		int n = AppUtils.GetRandom(0, total_weight) % total_weight; // 合計値で割ることにより要素数を超えて取得してしまう問題を回避

		for (int i = 0; i < Length; i++) {
			if (n < pArray[i].spown_per) {
				result = i;
				break;
			}

			// nを減らしていく
			n -= pArray[i].spown_per;
		}

		// 現在の値が何番目の値なのか計算
		return result;
	}

    /// <summary>
    /// 初期設定
    /// </summary>
    public void Init()
    {

        // Bombの出現確率mstを取得
		var bombSpownGroup = InfinityBomeBonusGroupMasterData.DataList;
		var bombSpown = InfinityBomeBonusPerMasterData.DataList;

        targetScore = 0;
        m_BomeBonusGroup = bombSpownGroup.ToList();
        m_BomeBonusLoop = m_BomeBonusGroup.LastOrDefault();
        m_BomeBonusGroup.Remove(m_BomeBonusLoop);

        m_BomePerGroupDictionary = bombSpown.ToLookup(mst => mst.group_id)
                .Select(group => group)
                .ToDictionary(group => group.Key, group => group.ToList());
        // Running the table update with a score of 0 sets the active group, spawn count and first
        // target before any SpownPiece call.
        UpdateScoreTable(targetScore);
    }

    /// <summary>
    ///指定したグループIDの出現確率を設定する
    /// </summary>
    /// <param name="id">Id.</param>
    public void SetGroup (int id)
	{
        // Bomb出現確率mstからBombIDに合う情報を取得
        if (!m_BomePerGroupDictionary.TryGetValue(id, out m_BomeBonusPer))
        {
            // A miss leaves m_BomeBonusPer null, so SpownPiece returns an empty list until a known
            // group_id is set.
            m_BomeBonusPer = null;
            Debug.LogError(string.Format("Bombの出現確率tableに無いgroup_idが指定された: id={0}", id));
            return;
        }
    }

	/// <summary>
	/// ピースの生成
	/// </summary>
	/// <returns>生成したPieceのTpye</returns>
	public List<PuzzleSetting.BoardBitType> SpownPiece () {
		var spownPiece = new List<PuzzleSetting.BoardBitType>();

        if (m_BomeBonusPer == null)
            return spownPiece;

		var length = m_BomeBonusPer.Count;

		// The count comes from m_BomeBonusOld, the last threshold reached, while the weights come
		// from the group chosen by SetGroup.
		for (int i = 0; i < m_BomeBonusOld.spown_num; i++) {
			int result = WeightedPick(m_BomeBonusPer, length);

			// 出現率符合したピースタイプを取得
			spownPiece.Add((PuzzleSetting.BoardBitType)m_BomeBonusPer[result].piece_id);
		}

		return spownPiece;
	}

    public bool CheckScore (int currentScore)
	{
		if(targetScore > currentScore)
            return false;

        UpdateScoreTable(currentScore);
        return true;
	}

    void UpdateScoreTable(int currentScore)
    {
        // Find and FindLast follow list order. Take thresholds 1000 and 3000 with a loop target of
        // 2000. Score 1500 gives target 3000, using the 1000 group's count. Score 3200 gives times
        // = 0 + 1, so the target becomes 5000.
        var scoreGroup = m_BomeBonusGroup.Find(e => e.target_score > currentScore);
		if (scoreGroup != null) {
            SetGroup(scoreGroup.group_id);
            targetScore = scoreGroup.target_score;
            m_BomeBonusOld = m_BomeBonusGroup.FindLast (e => e.target_score <= currentScore);
            m_BomeBonusOld = m_BomeBonusOld ?? scoreGroup;
		} else {
            SetGroup(m_BomeBonusLoop.group_id);
            var lastScore = m_BomeBonusGroup.LastOrDefault();
            var overScore = currentScore - lastScore.target_score;
            int times = overScore / m_BomeBonusLoop.target_score;
            times++;
            targetScore = lastScore.target_score + m_BomeBonusLoop.target_score * times;
            m_BomeBonusOld = m_BomeBonusLoop;
		}
    }
}
