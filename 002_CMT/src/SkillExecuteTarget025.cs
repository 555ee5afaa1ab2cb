/*
 * Builds area-shaped skill targets around center cells listed in the master data's
 * FixedTargetIndexes. InitExecuteTargetSub sets how many target groups the skill yields and resets
 * a cursor into that list. Each AddExecuteTarget call takes the next center or centers from the
 * list, and CreateTargetData lays the m_BasePoints offsets around each center to collect board
 * indexes. The cursor field carries state from one call to the next, so InitExecuteTargetSub must
 * run before the first AddExecuteTarget.
 */
using System.Collections.Generic;
using UnityEngine;

/////////////////////////////////////////////////////////////////////////////////
// スキル効果：025_エリア対象で対象範囲指定（盤面中央固定、スキル発動マス起点）

////////////////////////////////////////
/// <summary>
/// スキル効果：025_エリア対象で対象範囲指定（盤面中央固定、スキル発動マス起点）
/// </summary>
public class SkillExecuteTarget025 : SkillExecuteAreaTargetBase
{
	// 次のターゲットセンター（AreaRange範囲中央）指定座標相対中位置
	private int m_NextTargetCenterIndex;

	////////////////////
	/// <summary>
	/// コンストラクタ
	/// </summary>
	////////////////////
	public SkillExecuteTarget025()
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

		// param[1] sets the group count only when timing allows several passes; NoWait collects
		// everything in a single group.
		executeNum = m_MasterData.SkillEffectParam[1];
		if (m_MasterData.ExecTiming == CardSkillDefine.SkillExecDelayTiming.NoWait) {
			executeNum = 1;
		}
		// Starting the cursor at zero makes the first call begin with the first fixed center.
		m_NextTargetCenterIndex = 0;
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

		// When several groups are expected, each call takes exactly one center; with a single
		// group, one call takes all param[1] centers. Example: three fixed centers and param[1] of
		// 3 give three calls of one area each, or under NoWait one call with three areas.
		int searchTargetNum = m_MasterData.SkillEffectParam[1];
		if (executeNum > 1) {
			searchTargetNum = 1;
		}

		List<int> reserveTargets = m_MasterData.FixedTargetIndexes;
		bool isNoFixedTarget = false;
		// Without a fixed list, one target is built with center -1, which CreateTargetData treats
		// as absolute board points.
		if (reserveTargets == null) {
			searchTargetNum = 1;
			isNoFixedTarget = true;
		} else if (reserveTargets.Count < m_NextTargetCenterIndex + searchTargetNum) {
			searchTargetNum = reserveTargets.Count - m_NextTargetCenterIndex;
		}
		
		List<SkillTargetsData> newTarget = new List<SkillTargetsData>();
		for (int i = 0; i < searchTargetNum; i++) {
			SkillTargetsData targetData = null;
			if (isNoFixedTarget == true) {
				targetData = CreateTargetData(-1);
			} else {
				targetData = CreateTargetData(reserveTargets[m_NextTargetCenterIndex]);
			}
			if (targetData != null) {
				newTarget.Add(targetData);
			}
			// The cursor advances even when no data was built, so a center whose area yields
			// nothing is skipped rather than retried.
			m_NextTargetCenterIndex++;
		}
		// An empty pass adds no group and reports the failure through isTargetError.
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
		if (m_BasePoints != null) {
			List<int> addIndexes = new List<int>();
			int overlapCount = 0;
			// With a negative center each base point is read as an absolute board point; otherwise
			// it is an x/y offset shifted from the center. A negative index is dropped as off the
			// board.
			for (int i = 0, maxI = m_BasePoints.Count; i < maxI; i++) {
				int index = -1;
				if (centerIndex < 0) {
					index = PuzzlePointData.GetBoardIndexByPoint(m_BasePoints[i]);
				}else{
					PuzzlePointData targetPoint = targetData.targetCenterPoint;
					index = targetPoint.ShiftBoardIndex((int)m_BasePoints[i].x, (int)m_BasePoints[i].y);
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
			
			// The whole area is kept as long as at least one of its cells is a normal board.
			if (overlapCount > 0) {
				targetData.AddTargetIndexes(addIndexes.ToArray());
			}

			addIndexes.Clear();
			addIndexes = null;
		}
		// Returns null when no index was added, and callers treat that as no target.
		if (targetData.targetNum <= 0) {
			targetData = null;
		}

		return targetData;
	}
}
