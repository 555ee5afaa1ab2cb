/*
 * Chooses Grass1 gimmick cells as skill targets, with subLife fixed at 1 and the group count taken
 * from param[0]. ReserveExecuteTarget runs the base reserve and then, except under MatchAndFall,
 * replaces reserveTargetIndexes with a search for this gimmick type. AddExecuteTarget only slices
 * that reserved list through the reserveTargetUseIndex cursor.
 */
using System.Collections.Generic;
using UnityEngine;

/////////////////////////////////////////////////////////////////////////////////
// スキル効果：061_シャッフルで草

////////////////////////////////////////
/// <summary>
/// スキル効果：061_シャッフルで草
/// </summary>
public class SkillExecuteTarget061 : SkillExecuteGimicTargetBase
{
	////////////////////
	/// <summary>
	/// コンストラクタ
	/// </summary>
	////////////////////
	public SkillExecuteTarget061()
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
		
		// subLife is a constant 1 here and does not come from the master data.
		subLife = 1;

		// Both the group count and the search size come from param[0].
		executeNum = m_MasterData.SkillEffectParam[0];
		if (m_MasterData.ExecTiming == CardSkillDefine.SkillExecDelayTiming.NoWait) {
			executeNum = 1;
		}

		targetGimicType = PuzzleSetting.BoardBitType.Grass1;
	}

	////////////////////
	/// <summary>
	/// 対象予約リストを更新
	/// </summary>
	/// <returns>なし</returns>
	////////////////////
	protected override void ReserveExecuteTarget()
	{
		base.ReserveExecuteTarget();

		int targetNum = m_MasterData.SkillEffectParam[0];
		searchTargetNum = targetNum;
		
		// Several groups take one cell each; one group takes all param[0] cells.
		if (executeNum > 1) {
			searchTargetNum = 1;
		}
		
		if (m_MasterData.ExecTiming != CardSkillDefine.SkillExecDelayTiming.MatchAndFall) {
			reserveTargetIndexes = GetTargetGimicIndexes(targetGimicType, targetNum);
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
		
		int searchTargetNum = this.searchTargetNum;
		
		List<int> reserveTargets = reserveTargetIndexes;
		int reserveTargetUseIndex = this.reserveTargetUseIndex;
		// There is no search fallback in this method: a missing or exhausted reserve list gives
		// zero cells and therefore isTargetError. Example: three reserved and cursor at 3 gives 0.
		if (reserveTargets == null || reserveTargets.Count <= reserveTargetUseIndex) {
			searchTargetNum = 0;
		} else if (reserveTargets.Count < searchTargetNum + reserveTargetUseIndex) {
			searchTargetNum = reserveTargets.Count - reserveTargetUseIndex;
		}
		if (searchTargetNum < 0) {
			searchTargetNum = 0;
		}
		
		// The field advances first; the local cursor still marks where this slice begins.
		this.reserveTargetUseIndex += searchTargetNum;
		
		SkillTargetsData newTarget = new SkillTargetsData();
		if (searchTargetNum > 0) {
			// The slice's first cell is the center, and every cell in the slice is a target.
			newTarget.SetCenter(reserveTargets[reserveTargetUseIndex]);
			for (int i = 0; i < searchTargetNum; i++) {
				newTarget.AddTargetIndex(reserveTargets[reserveTargetUseIndex + i]);
			}
		}
		
		// An empty group is not stored.
		isTargetError = (newTarget.targetNum <= 0);
		if (!isTargetError) {
			executeTargetDatas.Add(new SkillTargetsData[]{newTarget});
		}
	}
}
