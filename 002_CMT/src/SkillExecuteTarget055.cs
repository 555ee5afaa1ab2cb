/*
 * Picks cells of a target color and deals skill damage to each of them. InitExecuteTargetSub reads
 * the color and the group count from the master data. Unless timing is MatchAndFall,
 * ReserveExecuteTarget fills reserveTargetIndexes up front. Each AddExecuteTarget call then
 * consumes a slice of that list through the reserveTargetUseIndex cursor, searching on the spot
 * when no list was reserved. ExecuteTargetIndexes damages the chosen cells and scores each hit
 * that succeeds.
 */
using System.Collections.Generic;
using UnityEngine;

/////////////////////////////////////////////////////////////////////////////////
// スキル効果：055_対象色から

////////////////////////////////////////
/// <summary>
/// スキル効果：055_対象色から
/// </summary>
public class SkillExecuteTarget055 : SkillExecuteColorTargetBase
{
	////////////////////
	/// <summary>
	/// コンストラクタ
	/// </summary>
	////////////////////
	public SkillExecuteTarget055()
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

		// NoWait forces a single group; otherwise param[1] gives the number of groups.
		executeNum = m_MasterData.SkillEffectParam[1];
		if (m_MasterData.ExecTiming == CardSkillDefine.SkillExecDelayTiming.NoWait) {
			executeNum = 1;
		}

		m_TargetColor = GetTargetColor(m_MasterData.SkillEffectParam[0]);
		// The color applied is the same as the color searched for.
		m_ExecuteColor = m_TargetColor;
	}

	////////////////////
	/// <summary>
	/// 対象インデックスリストを取得
	/// </summary>
	/// <returns>なし</returns>
	////////////////////
	protected virtual List<int> GetTargetCenterIndexes(BasePiece.PieceColor color, int targetNum)
	{
		List<int> res = null;

		int[] indexes = SkillExecUtils.GetTargetColorIndexes(color, targetNum, false, out color);
		// An empty or missing search result becomes null, so callers need only one null check.
		if (indexes != null && indexes.Length > 0) {
			res = new List<int>(indexes);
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
		int targetNum = m_MasterData.SkillEffectParam[1];
		searchTargetNum = targetNum;

		// When several groups are expected, each group holds one cell; a single group takes every
		// cell found.
		if (executeNum > 1) {
			searchTargetNum = 1;
		}

		// Under MatchAndFall no list is built here, and AddExecuteTarget searches at the time it
		// runs.
		if (m_MasterData.ExecTiming != CardSkillDefine.SkillExecDelayTiming.MatchAndFall) {
			reserveTargetIndexes = GetTargetCenterIndexes(m_TargetColor, targetNum);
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
		if (reserveTargets == null) { // リバーブ対象予約の準備をしていないとき
			reserveTargets = GetTargetCenterIndexes(m_TargetColor, searchTargetNum);/// 対象検索
			reserveTargetUseIndex = 0;
		}
		// Clamp to the cells left after the cursor. Example: five cells reserved, cursor at 4,
		// three wanted: 5 < 7, so only 1 is taken.
		if (reserveTargets == null || reserveTargets.Count <= reserveTargetUseIndex) {
			searchTargetNum = 0;
		} else if (reserveTargets.Count < searchTargetNum + reserveTargetUseIndex) {
			searchTargetNum = reserveTargets.Count - reserveTargetUseIndex;
		}
		if (searchTargetNum < 0) {
			searchTargetNum = 0;
		}
		
		// The field moves ahead while the local copy keeps the start of the slice, so the center
		// and the loop below read exactly the cells just claimed.
		this.reserveTargetUseIndex += searchTargetNum;
		
		SkillTargetsData newTarget = new SkillTargetsData();
		if (searchTargetNum > 0) {
			// The first cell of the slice becomes the group's center, and every cell in the slice,
			// the center included, becomes a target.
			newTarget.SetCenter(reserveTargets[reserveTargetUseIndex]);
			for (int i = 0; i < searchTargetNum; i++) {
				newTarget.AddTargetIndex(reserveTargets[reserveTargetUseIndex + i]);
			}
		}
		
		isTargetError = (newTarget.targetNum <= 0);
		if (!isTargetError) {
			executeTargetDatas.Add(new SkillTargetsData[]{newTarget});
		}
	}
	
	//////////////////////////////
	/// インデックスを指定して発動
	//////////////////////////////
	public override void ExecuteTargetIndexes(int[] index)
	{
		if (index == null) {
			return;
		}
		
		PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();

		for (int i = 0, maxI = index.Length; i < maxI; i++) {
			// Score is added only when the damage call returns true, one RemoveGimic point per
			// cell.
			if (boardManager.PieceDamagedByBomb(-1, index[i], -1, PuzzleSetting.ObjectDeleteKind.Skill) == true) {
				boardManager.AddScore(index[i], ScoreUtils.ScorePointKind.RemoveGimic, 1, false);
			}
		}
	}
}
