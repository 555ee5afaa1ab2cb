/*
 * Recolors pieces to a color chosen from the master data. InitExecuteTargetSub resolves that color
 * from param[0] together with the base class's initial color. ReserveExecuteTarget reserves up to
 * param[1] board indexes from a lookup keyed on m_ExecuteColor, AddExecuteTarget hands them out in
 * slices through reserveTargetUseIndex, and ExecuteTargetIndexes changes each chosen cell to
 * m_ExecuteColor.
 */
using System.Collections.Generic;
using UnityEngine;

/////////////////////////////////////////////////////////////////////////////////
// スキル効果：067_対象色を対象数まで変化

////////////////////////////////////////
/// <summary>
/// スキル効果：067_対象色を対象数まで変化
/// </summary>
public class SkillExecuteTarget067 : SkillExecuteColorTargetBase
{
	////////////////////
	/// <summary>
	/// コンストラクタ
	/// </summary>
	////////////////////
	public SkillExecuteTarget067()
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
		
		executeNum = m_MasterData.SkillEffectParam[1];
		// NoWait forces a single group; otherwise param[1] groups.
		if (m_MasterData.ExecTiming == CardSkillDefine.SkillExecDelayTiming.NoWait) {
			executeNum = 1;
		}
		
		// m_TargetColor still holds the value left by base initialisation at this point, and it is
		// passed as a byte before being overwritten.
		BasePiece.PieceColor excuteColor = m_TargetColor;
		m_TargetColor = GetTargetColor(m_MasterData.SkillEffectParam[0], (byte)excuteColor);
		m_ExecuteColor = m_TargetColor;
	}

	////////////////////
	/// <summary>
	/// 対象インデックスリストを取得
	/// </summary>
	/// <returns>なし</returns>
	////////////////////
	private List<int> GetTargetCenterIndexes(int targetNum)
	{
		// The lookup is passed m_ExecuteColor and a count of at most targetNum. Its array is
		// wrapped directly, with no empty-to-null step.
		int[] indexes = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().GetWithoutColorPieceIndexes(m_ExecuteColor, targetNum);

		return new List<int>(indexes);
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

		int targetNum = m_MasterData.SkillEffectParam[1];
		searchTargetNum = targetNum;
		
		// Several groups take one piece each; one group takes up to param[1].
		if (executeNum > 1) {
			searchTargetNum = 1;
		}
		
		// Under MatchAndFall nothing is reserved here and AddExecuteTarget searches when called.
		if (m_MasterData.ExecTiming != CardSkillDefine.SkillExecDelayTiming.MatchAndFall) {
			reserveTargetIndexes = GetTargetCenterIndexes(targetNum);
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
		// A fresh search starts a local cursor at zero.
		if (reserveTargets == null) { // リバーブ対象予約の準備をしていないとき
			reserveTargets = GetTargetCenterIndexes(searchTargetNum);/// 対象検索
			reserveTargetUseIndex = 0;
		}
		// Clamp to what is left. Example: two found, three wanted, cursor 0: 2 < 3, so two are
		// taken.
		if (reserveTargets == null || reserveTargets.Count <= reserveTargetUseIndex) {
			searchTargetNum = 0;
		} else if (reserveTargets.Count < searchTargetNum + reserveTargetUseIndex) {
			searchTargetNum = reserveTargets.Count - reserveTargetUseIndex;
		}
		if (searchTargetNum < 0) {
			searchTargetNum = 0;
		}
		
		// The field advances before building, while the local keeps the slice start.
		this.reserveTargetUseIndex += searchTargetNum;
		
		SkillTargetsData newTarget = new SkillTargetsData();
		if (searchTargetNum > 0) {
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
		if (index == null) {
			return;
		}

		for (int i = 0, maxI = index.Length; i < maxI; i++) {
			// Every index in the array is recolored to m_ExecuteColor, with the same true flag for
			// each cell.
			SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().ChangePieceColor(index[i], m_ExecuteColor, true);
		}
	}

}
