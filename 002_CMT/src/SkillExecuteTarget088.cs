/*
 * Builds one area target around a center chosen at random inside the area anchored on the skill's
 * own piece. AddExecuteTarget asks GetRandomAreaInAreaCenterIndexes for a single center near
 * SkillPieceIndex. CreateTargetData then lays the m_ExecAreaBasePoints offsets around that center
 * and keeps the area if any cell is a normal board.
 */
using System.Collections.Generic;
using UnityEngine;

/////////////////////////////////////////////////////////////////////////////////
// スキル効果：088_マスエリア範囲指定(範囲内にランダムエリア指定)

////////////////////////////////////////
/// <summary>
/// スキル効果：088_マスエリア範囲指定(範囲内にランダムエリア指定)
/// </summary>
public class SkillExecuteTarget088 : SkillExecuteAreaInAreaTargetBase
{
	////////////////////
	/// <summary>
	/// コンストラクタ
	/// </summary>
	////////////////////
	public SkillExecuteTarget088()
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
		
		// Exactly one group, regardless of timing.
		executeNum = 1;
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
		
		// Only the first returned center is used.
		List<int> fixTargets = GetRandomAreaInAreaCenterIndexes(SkillPieceIndex, 1);
		SkillTargetsData targetData = null;
		if(fixTargets != null && fixTargets.Count > 0)
		{
			targetData = CreateTargetData(fixTargets[0]);
		}
		
		//もしスキル範囲内に対象となり得るブロックがない場合は処理がなくなるので安全コードを導入しておく
		if (targetData == null) {
			// No center, or an area with no index, ends the call with an error and stores nothing.
			isTargetError = true;
			return;
		}
		
		isTargetError = (targetData.targetNum <= 0);
		if (!isTargetError) {
			// The single area becomes a one-element group.
			executeTargetDatas.Add(new SkillTargetsData[]{targetData});
		}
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
					// A negative center reads each base point as an absolute board point;
					// otherwise the point is an x/y shift from the center.
					index = PuzzlePointData.GetBoardIndexByPoint(m_ExecAreaBasePoints[i]);
				}else{
					PuzzlePointData targetPoint = targetData.targetCenterPoint;
					index = targetPoint.ShiftBoardIndex((int)m_ExecAreaBasePoints[i].x, (int)m_ExecAreaBasePoints[i].y);
				}
				// Negative indexes lie off the board and are skipped.
				if (index < 0) {
					continue;
				}
				
				BaseBoard board = boardManager.GetBoardByIndex(index);
				// overlapCount counts normal boards only, but all on-board indexes are collected.
				if (board != null && board.IsNormalBoard == true) {
					overlapCount++;
				}
				
				addIndexes.Add(index);
			}
			
			// The area is added whole only if at least one of its cells is a normal board.
			if (overlapCount > 0) {
				targetData.AddTargetIndexes(addIndexes.ToArray());
			}
			
			addIndexes.Clear();
			addIndexes = null;
		}
		// Returns null when nothing was added, which AddExecuteTarget reports as an error.
		if (targetData.targetNum <= 0) {
			targetData = null;
		}
		
		return targetData;
	}
}
