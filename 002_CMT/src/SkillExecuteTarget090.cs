/*
 * Turns randomly chosen pieces into a special kind derived from the master data.
 * InitExecuteTargetSub derives m_ChangeSpKind from param[0] and the group count from param[1].
 * ReserveExecuteTarget reserves param[1] random piece cells unless timing is MatchAndFall.
 * AddExecuteTarget hands them out in slices through reserveTargetUseIndex, and
 * ExecuteTargetIndexes converts each chosen cell and makes its board blink.
 */
using System.Collections.Generic;
using UnityEngine;

/////////////////////////////////////////////////////////////////////////////////
// スキル効果：090_ランダムのpieceを指定の特殊化

////////////////////////////////////////
/// <summary>
/// スキル効果：090_ランダムのpieceを指定の特殊化
/// </summary>
public class SkillExecuteTarget090 : SkillExecuteTargetBase
{

	/// <summary>
	/// Stays None until InitExecuteTargetSub sets it.
	/// </summary>
	private PuzzleSetting.BoardBitType m_ChangeSpKind = PuzzleSetting.BoardBitType.None;
	
	////////////////////
	/// <summary>
	/// コンストラクタ
	/// </summary>
	////////////////////
	public SkillExecuteTarget090()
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

		int eff = m_MasterData.SkillEffectParam[0];
		// param[0] is shifted by 10 and cast to a BoardBitType. Example: param[0] of 2 gives the
		// enum value 12.
		m_ChangeSpKind = (PuzzleSetting.BoardBitType)(10 + eff);

		
		// NoWait gathers everything into one group; otherwise there are param[1] groups.
		executeNum = m_MasterData.SkillEffectParam[1];
		if (m_MasterData.ExecTiming == CardSkillDefine.SkillExecDelayTiming.NoWait) {
			executeNum = 1;
		}
	}

	////////////////////
	/// <summary>
	/// 対象インデックスリストを取得
	/// </summary>
	/// <returns>なし</returns>
	////////////////////
	protected List<int> GetTargetIndexes(int targetNum)
	{

			// The random selection is left entirely to SkillExecUtils, and its list is returned as
			// is.
			return SkillExecUtils.GetRandomPieceTargetCenterIndexes(targetNum);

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
		
		// With several groups each takes one piece; with one group it takes all param[1].
		if (executeNum > 1) {
			searchTargetNum = 1;
		}
		
		// Under MatchAndFall nothing is reserved here and AddExecuteTarget searches when it runs.
		if (m_MasterData.ExecTiming != CardSkillDefine.SkillExecDelayTiming.MatchAndFall) {
			reserveTargetIndexes = GetTargetIndexes(targetNum);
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
			reserveTargets = GetTargetIndexes(searchTargetNum);/// 対象検索
			reserveTargetUseIndex = 0;
		}
		// Clamp to the pieces left. Example: three reserved, cursor 2, one wanted: 3 < 3 is false,
		// so one piece is taken.
		if (reserveTargets == null || reserveTargets.Count <= reserveTargetUseIndex) {
			searchTargetNum = 0;
		} else if (reserveTargets.Count < searchTargetNum + reserveTargetUseIndex) {
			searchTargetNum = reserveTargets.Count - reserveTargetUseIndex;
		}
		if (searchTargetNum < 0) {
			searchTargetNum = 0;
		}
		
		// The field advances first; the local cursor still points at the slice start.
		this.reserveTargetUseIndex += searchTargetNum;
		
		SkillTargetsData newTarget = new SkillTargetsData();
		if (searchTargetNum > 0) {
			// The first claimed piece is the center, and every claimed piece is a target.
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
	
	//////////////////////////////
	/// インデックスを指定して発動
	//////////////////////////////
	public override void ExecuteTargetIndexes(int[] index)
	{


		if (index == null)
		{
			return;
		}

		PuzzleBoardManager boardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();

		for (int i = 0, maxI = index.Length; i < maxI; i++)
		{
			// Each cell is converted to m_ChangeSpKind first, and then its board is made to blink.
			boardManager.ChangeNormalToSpecialPiece(index[i], m_ChangeSpKind, true);

			//blinkで光らせる
			SkillExecUtils.BlinkTargetBoard(index[i]);
		}
	}





}
