/*
 * Builds plus-shaped targets, each made of a center cell and the cells up to two steps away along
 * its row and column. InitExecuteTargetSub sets the search area around the skill's piece, or
 * around the first fixed entry when one exists. ReserveExecuteTarget reserves m_RandomTargetNum
 * random centers from that area unless timing is MatchAndFall. AddExecuteTarget takes slices of
 * those centers through reserveTargetUseIndex, and CreateTargetData expands each center into its
 * cross.
 */
using System.Collections.Generic;
using UnityEngine;

/////////////////////////////////////////////////////////////////////////////////
// スキル効果：089_ランダムに対象色をそれぞれの行・列で選択(5×5エリアが発動箇所のスキル)

////////////////////////////////////////
/// <summary>
/// スキル効果：089_ランダムに対象色をそれぞれの行・列で選択(5×5エリアが発動箇所のスキル)
/// </summary>
public class SkillExecuteTarget089 : SkillExecuteAreaInRandomTargetBase
{
	////////////////////
	/// <summary>
	/// コンストラクタ
	/// </summary>
	////////////////////
	public SkillExecuteTarget089()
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
		
		// One group per random pick, unless NoWait gathers them all in one.
		executeNum = m_RandomTargetNum;
		if (m_MasterData.ExecTiming == CardSkillDefine.SkillExecDelayTiming.NoWait) {
			executeNum = 1;
		}
		
		int centerIndex = m_SkillPieceIndex;
		// A fixed entry, if present, replaces the skill piece as the area's anchor.
		if(m_MasterData.FixedTargetIndexes != null && m_MasterData.FixedTargetIndexes.Count > 0)
		{
			centerIndex = m_MasterData.FixedTargetIndexes[0];
		}
		SetTargetAreaIndexes(centerIndex);
	}

	////////////////////
	/// <summary>
	/// 対象インデックスリストを取得
	/// </summary>
	/// <returns>なし</returns>
	////////////////////
	private List<int> GetTargetCenterIndexes(int targetNum)
	{
		// A count of zero or less skips the search and returns null.
		if (targetNum <= 0) {
			return null;
		}
		
		return SearchRandomTargetIndexes(targetNum);
	}


	////////////////////
	/// <summary>
	/// 対象予約リストを更新
	/// </summary>
	/// <returns>なし</returns>
	////////////////////
	protected override void ReserveExecuteTarget()
	{
		int targetNum = this.m_RandomTargetNum;
		searchTargetNum = targetNum;
		
		// With several groups each takes one center; with one group it takes all
		// m_RandomTargetNum.
		if (executeNum > 1) {
			searchTargetNum = 1;
		}
		
		if (m_MasterData.ExecTiming != CardSkillDefine.SkillExecDelayTiming.MatchAndFall) {
			reserveTargetIndexes = GetTargetCenterIndexes(this.m_RandomTargetNum);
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
		
		int targetNum = this.searchTargetNum;
		
		List<int> reserveTargets = reserveTargetIndexes;
		int reserveTargetUseIndex = this.reserveTargetUseIndex;
		// With no reserve, the search runs now with the per-group count and a cursor starting at
		// zero.
		if (reserveTargets == null) { // リバーブ対象予約の準備をしていないとき
			reserveTargets = GetTargetCenterIndexes(targetNum);// 対象検索
			reserveTargetUseIndex = 0;
		}
		// Clamp to the centers left; a null or used-up list gives zero.
		if (reserveTargets == null || reserveTargets.Count <= reserveTargetUseIndex) {
			targetNum = 0;
		} else if (reserveTargets.Count < targetNum + reserveTargetUseIndex) {
			targetNum = reserveTargets.Count - reserveTargetUseIndex;
		}
		if (targetNum < 0) {
			targetNum = 0;
		}
		
		// The field moves on first; the local keeps the start of this slice.
		this.reserveTargetUseIndex += targetNum;
		
		List<SkillTargetsData> newTarget = new List<SkillTargetsData>();
		for (int i = 0; i < targetNum; i++) {
			// Centers whose cross is entirely off the board yield null and are left out.
			SkillTargetsData targetData = CreateTargetData(reserveTargets[reserveTargetUseIndex + i]);
			if (targetData != null) {
				newTarget.Add(targetData);
			}
		}
		
		// A group with no cross is not stored and is reported as an error.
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
		SkillTargetsData targetData = new SkillTargetsData();
		targetData.SetCenter(centerIndex);
		
		// Adds the centre's row and column within the 5x5 area, for i from 0 to 8. i = 0 is the
		// centre itself, and shifts that leave the board are skipped.
		for (int i = 0, maxI = 9; i < maxI; i++) {

			// C# remainder keeps the sign, so i = 0 gives offset -1 and d = -3, but both shifts
			// are 0 there. i = 1..4 give d = -2, -1, 1, 2 along x, and i = 5..8 give the same four
			// values along y.
			int offset = (i - 1) % 4;
			int d = (offset < 2) ? offset - 2 : offset - 1;
			int shiftX = (i >= 1 && i <= 4) ? d : 0;
			int shiftY = (i >= 5) ? d : 0;
			int index = targetData.targetCenterPoint.ShiftBoardIndex(shiftX,shiftY);

			if (index < 0) {
				continue;
			}
			targetData.AddTargetIndex(index);

		}


		
		// With no index on the board, null is returned and AddExecuteTarget skips the center.
		if (targetData.targetNum <= 0) {
			targetData = null;
		}
		
		return targetData;
	}
}
