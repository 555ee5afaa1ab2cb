/*
 * Picks pieces of one color and deals skill damage to each of them, always as a single target
 * group. ReserveExecuteTarget counts the pieces of that color on the board and, unless timing is
 * MatchAndFall, reserves up to that many cells. AddExecuteTarget takes its slice of the reserved
 * list through the reserveTargetUseIndex cursor, searching directly when no list exists.
 * ExecuteTargetIndexes damages the chosen cells and scores each hit that succeeds.
 */
using System.Collections.Generic;
using UnityEngine;

/////////////////////////////////////////////////////////////////////////////////
// スキル効果：056_ランダムで必ず1個

////////////////////////////////////////
/// <summary>
/// スキル効果：056_ランダムで必ず1個
/// </summary>
public class SkillExecuteTarget056 : SkillExecuteColorTargetBase
{
	////////////////////
	/// <summary>
	/// コンストラクタ
	/// </summary>
	////////////////////
	public SkillExecuteTarget056()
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

		// Exactly one group, whatever the timing, so the executeNum > 1 branch in
		// ReserveExecuteTarget never applies here.
		executeNum = 1;

		m_TargetColor = GetTargetColor(m_MasterData.SkillEffectParam[0]);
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
		// An empty or missing result becomes null, so AddExecuteTarget sees no cells.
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
		// The search size is the number of target-colored pieces on the board, or 0 when the
		// lookup returns null. Example: seven such pieces give targetNum 7, and with executeNum at
		// 1 the single AddExecuteTarget call may take all seven.
		int[] indexes = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().GetColorPieceIndexes(m_TargetColor, -1);
		int targetNum = 0;
		if (indexes != null) {
			targetNum = indexes.Length;
		}
		searchTargetNum = targetNum;

		if (executeNum > 1) {
			searchTargetNum = 1;
		}

		// Under MatchAndFall the list is left alone and AddExecuteTarget searches when it runs.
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
		// Clamp to what is left after the cursor; a null or used-up list yields zero cells and
		// therefore a target error.
		if (reserveTargets == null || reserveTargets.Count <= reserveTargetUseIndex) {
			searchTargetNum = 0;
		} else if (reserveTargets.Count < searchTargetNum + reserveTargetUseIndex) {
			searchTargetNum = reserveTargets.Count - reserveTargetUseIndex;
		}
		if (searchTargetNum < 0) {
			searchTargetNum = 0;
		}
		
		// The field is advanced before the group is built; the local copy still marks where this
		// slice starts.
		this.reserveTargetUseIndex += searchTargetNum;
		
		SkillTargetsData newTarget = new SkillTargetsData();
		if (searchTargetNum > 0) {
			// The first cell of the slice is the center, and each cell of the slice is also added
			// as a target.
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
			// Only cells for which the damage call returns true earn a RemoveGimic score of 1.
			if (boardManager.PieceDamagedByBomb(-1, index[i], -1, PuzzleSetting.ObjectDeleteKind.Skill) == true) {
				boardManager.AddScore(index[i], ScoreUtils.ScorePointKind.RemoveGimic, 1, false);
			}
		}
	}
}
