/*
 * Builds area targets whose centers are picked at random inside areas anchored on the master
 * data's fixed cells. GetTargetCenterIndexes turns each fixed entry into a random center found by
 * GetRandomAreaInAreaCenterIndexes, falling back to the entry itself. ReserveExecuteTarget builds
 * that list up front unless timing is MatchAndFall. AddExecuteTarget consumes it through the
 * reserveTargetUseIndex cursor, and CreateTargetData lays the m_ExecAreaBasePoints offsets around
 * each center. Together these pieces decide how many groups a skill yields and which cells each
 * group covers.
 */
using System.Collections.Generic;
using UnityEngine;

/////////////////////////////////////////////////////////////////////////////////
// スキル効果：087_マスエリア範囲設定(範囲内にランダムエリア指定)

////////////////////////////////////////
/// <summary>
/// スキル効果：087_マスエリア範囲設定(範囲内にランダムエリア指定)
/// </summary>
public class SkillExecuteTarget087 : SkillExecuteAreaInAreaTargetBase
{
	////////////////////
	/// <summary>
	/// コンストラクタ
	/// </summary>
	////////////////////
	public SkillExecuteTarget087()
		: base()
	{
	}


	////////////////////
	/// <summary>
	/// 個別初期化
	/// </summary>
	/// <returns>なし</returns>
	////////////////////
	protected override void InitExecuteTargetSub()
	{
		base.InitExecuteTargetSub();
		
		// Defaults to one group. NoWait keeps it at one; otherwise there is one group per fixed
		// entry. Example: four fixed entries with delayed timing give four groups.
		executeNum = 1;
		if (m_MasterData.ExecTiming == CardSkillDefine.SkillExecDelayTiming.NoWait) {
			executeNum = 1;
		}
		else if (m_MasterData.FixedTargetIndexes != null)
		{
			executeNum = m_MasterData.FixedTargetIndexes.Count;
		}
	}

	////////////////////
	/// <summary>
	/// 対象インデックスリストを取得
	/// </summary>
	/// <returns>なし</returns>
	////////////////////
	private List<int> GetTargetCenterIndexes( int fixedIndex, int targetNum)
	{
		List<int> fixTargets = m_MasterData.FixedTargetIndexes;
		// Without fixed entries there is nothing to anchor the random search, so null is returned.
		if (fixTargets == null) {
			return null;
		}
		// Clamp to the entries after fixedIndex. Example: three fixed entries, fixedIndex 1,
		// targetNum 3: 3 < 4, so targetNum becomes 2.
		if (fixTargets.Count < fixedIndex + targetNum) {
			targetNum = fixTargets.Count - fixedIndex;
		}

		List<int> res = new List<int>();
		for (int i = 0; i < targetNum; i++) {

			// Asks for one random center inside the area around this fixed entry. Every index it
			// returns is added.
			List<int> resul = GetRandomAreaInAreaCenterIndexes(fixTargets[fixedIndex + i], 1);
			if(resul != null && resul.Count > 0)
			{
				res.AddRange(resul.ToArray());
			}
			else
			{
				// When no center is found, the fixed entry itself is used, so each entry still
				// contributes an index.
				res.Add(fixTargets[fixedIndex + i]);
			}

		}
		return res;
	}

	////////////////////
	/// <summary>
	/// 対象予約リストを更新
	/// </summary>
	/// <returns>なし</returns>
	////////////////////
	protected override void ReserveExecuteTarget()
	{
		List<int> reserveTargets = m_MasterData.FixedTargetIndexes;
		// The target count is the number of fixed entries, or 1 when there are none.
		int targetNum = 1;
		if (reserveTargets != null) {
			targetNum = reserveTargets.Count;
		}
		searchTargetNum = targetNum;

		// When several groups are expected, each group takes one center.
		if (executeNum > 1) {
			searchTargetNum = 1;
		}

		if (m_MasterData.ExecTiming != CardSkillDefine.SkillExecDelayTiming.MatchAndFall) {
			// The reserve always starts from the first fixed entry.
			reserveTargetIndexes = GetTargetCenterIndexes(0, targetNum);
		}
	}

	////////////////////
	/// <summary>
	/// 発動対象を追加
	/// </summary>
	/// <returns>なし</returns>
	////////////////////
	public override void AddExecuteTarget()
	{
		isTargetError = false;
		if (executeTargetDatas.Count >= executeNum) {
			return;
		}

		int targetNum = searchTargetNum;

		List<int> reserveTargets = reserveTargetIndexes;
		int reserveTargetUseIndex = this.reserveTargetUseIndex;
		if (reserveTargets == null) { // リバーブ対象予約の準備をしていないとき
			// Starting at executeTargetDatas.Count makes the nth call search from the nth fixed
			// entry. The returned list is then read from its own index 0.
			reserveTargets = GetTargetCenterIndexes(executeTargetDatas.Count, targetNum);// 対象検索
			reserveTargetUseIndex = 0;
		}
		// Clamp to what is left after the cursor; a null or exhausted list gives zero.
		if (reserveTargets == null || reserveTargets.Count <= reserveTargetUseIndex) {
			targetNum = 0;
		} else if (reserveTargets.Count < targetNum + reserveTargetUseIndex) {
			targetNum = reserveTargets.Count - reserveTargetUseIndex;
		}
		if (targetNum < 0) {
			targetNum = 0;
		}

		// The field advances before building; the local still marks the slice start.
		this.reserveTargetUseIndex += targetNum;
		
		List<SkillTargetsData> newTarget = new List<SkillTargetsData>();
		for (int i = 0; i < targetNum; i++) {
			// Centers whose area yields no target are dropped from the group.
			SkillTargetsData targetData = CreateTargetData(reserveTargets[reserveTargetUseIndex + i]);
			if (targetData != null) {
				newTarget.Add(targetData);
			}
		}

		// An empty group is not stored and is reported as an error.
		isTargetError = (newTarget.Count <= 0);
		if (!isTargetError) {
			executeTargetDatas.Add(newTarget.ToArray());
		}
		
		newTarget = null;
		reserveTargets = null;
	}

	////////////////////
	/// <summary>
	/// 対象データ作成
	/// </summary>
	/// <returns>なし</returns>
	////////////////////
	protected SkillTargetsData CreateTargetData(int centerIndex)
	{
		PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
		
		SkillTargetsData targetData = new SkillTargetsData();
		targetData.SetCenter(centerIndex);
		if (m_ExecAreaBasePoints != null) {
			List<int> addIndexes = new List<int>();
			int overlapCount = 0;
			for (int i = 0, maxI = m_ExecAreaBasePoints.Count; i < maxI; i++) {
				int index = -1;
				if (centerIndex < 0) {
					// A negative center makes each base point an absolute board point; otherwise
					// it is an x/y shift from the center. Off-board results are negative and
					// skipped.
					index = PuzzlePointData.GetBoardIndexByPoint(m_ExecAreaBasePoints[i]);
				}else{
					PuzzlePointData targetPoint = targetData.targetCenterPoint;
					index = targetPoint.ShiftBoardIndex((int)m_ExecAreaBasePoints[i].x, (int)m_ExecAreaBasePoints[i].y);
				}
				if (index < 0) {
					continue;
				}

				BaseBoard board = boardManager.GetBoardByIndex(index);
				// Only normal boards raise overlapCount, but every on-board index is collected.
				if (board != null && board.IsNormalBoard == true) {
					overlapCount++;
				}

				addIndexes.Add(index);
			}
			
			// The whole area is kept if any one of its cells is a normal board.
			if (overlapCount > 0) {
				targetData.AddTargetIndexes(addIndexes.ToArray());
			}

			addIndexes.Clear();
			addIndexes = null;
		}
		// No index means null, which the caller drops.
		if (targetData.targetNum <= 0) {
			targetData = null;
		}
		
		return targetData;
	}
}
