/*
 * Chooses StonePlate1 gimmick cells as skill targets. subLife comes from param[0] and the group
 * count from param[1]. ReserveExecuteTarget lets the base class run first and then, unless timing
 * is MatchAndFall, replaces reserveTargetIndexes with a search for this gimmick type.
 * AddExecuteTarget hands out slices of that list through the reserveTargetUseIndex cursor and
 * searches directly when nothing was reserved.
 */
using System.Collections.Generic;
using UnityEngine;

/////////////////////////////////////////////////////////////////////////////////
// スキル効果：057_ランダムで石板

////////////////////////////////////////
/// <summary>
/// スキル効果：057_ランダムで石板
/// </summary>
public class SkillExecuteTarget057 : SkillExecuteGimicTargetBase
{
	////////////////////
	/// <summary>
	/// コンストラクタ
	/// </summary>
	////////////////////
	public SkillExecuteTarget057()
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

		// subLife is stored for use outside this class; no code here reads it.
		subLife = m_MasterData.SkillEffectParam[0];

		executeNum = m_MasterData.SkillEffectParam[1];
		// NoWait gathers everything in one group.
		if (m_MasterData.ExecTiming == CardSkillDefine.SkillExecDelayTiming.NoWait) {
			executeNum = 1;
		}

		targetGimicType = PuzzleSetting.BoardBitType.StonePlate1;
	}

	////////////////////
	/// <summary>
	/// 対象予約リストを更新
	/// </summary>
	/// <returns>なし</returns>
	////////////////////
	protected override void ReserveExecuteTarget()
	{
		// The base runs first, so the list assigned below replaces whatever it reserved.
		base.ReserveExecuteTarget();

		int targetNum = m_MasterData.SkillEffectParam[1];
		searchTargetNum = targetNum;

		// With several groups each takes one cell; a single group takes param[1] cells.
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
		// No reserve exists, for example under MatchAndFall, so the search runs now with the
		// per-group count.
		if (reserveTargets == null) { // リバーブ対象予約の準備をしていないとき
			reserveTargets = GetTargetGimicIndexes(targetGimicType, searchTargetNum);/// 対象検索
			reserveTargetUseIndex = 0;
		}
		// Clamp to the cells left. Example: four reserved, cursor at 3, one wanted: 4 < 4 is
		// false, so one cell is taken.
		if (reserveTargets == null || reserveTargets.Count <= reserveTargetUseIndex) {
			searchTargetNum = 0;
		} else if (reserveTargets.Count < searchTargetNum + reserveTargetUseIndex) {
			searchTargetNum = reserveTargets.Count - reserveTargetUseIndex;
		}
		if (searchTargetNum < 0) {
			searchTargetNum = 0;
		}
		
		// The field is advanced first; the local keeps the start index used below.
		this.reserveTargetUseIndex += searchTargetNum;
		
		SkillTargetsData newTarget = new SkillTargetsData();
		if (searchTargetNum > 0) {
			newTarget.SetCenter(reserveTargets[reserveTargetUseIndex]);
			for (int i = 0; i < searchTargetNum; i++) {
				newTarget.AddTargetIndex(reserveTargets[reserveTargetUseIndex + i]);
			}
		}
		
		// A group with no target is not stored and is reported as an error.
		isTargetError = (newTarget.targetNum <= 0);
		if (!isTargetError) {
			executeTargetDatas.Add(new SkillTargetsData[]{newTarget});
		}
	}
}
