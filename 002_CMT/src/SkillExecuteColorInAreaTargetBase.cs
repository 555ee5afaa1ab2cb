/*
 * Targets pieces of one colour inside an area shape centred on a chosen board index.
 * InitExecuteTargetSub reads the shape through the base class, the colour from SkillEffectParam[1]
 * and an optional pick count from SkillEffectParam[2]. It also caches the board manager that
 * IsEnableTarget reads. SetTargetAreaIndexes must be called before SearchRandomTargetIndexes,
 * because it fills the shared list of on-board cells that the search filters by colour and
 * deletability before it optionally draws a random subset.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スキル制御色インのエリアを対象とする基底クラス
/// </summary>
public class SkillExecuteColorInAreaTargetBase : SkillExecuteAreaTargetBase {
	protected int	m_TargetAreaCenterIndex;
	protected BasePiece.PieceColor	m_TargetColor;
	protected int	m_RandomTargetNum;

	protected PuzzleBoardManager m_BoardManager;

	private List<int>	m_TargetAreaIndexes = new List<int>();
	
	/// <summary>
	/// 初期化：固有
	/// </summary>
	/// 
	protected override void InitExecuteTargetSub() {
		base.InitExecuteTargetSub();

		m_TargetColor = BasePiece.GetPieceColorByIndex( m_MasterData.SkillEffectParam[1] );

		// 子音を持たす場合に対象数を決定
		m_RandomTargetNum = -1;	// 有効値が負数なので
		// Without a third parameter the count stays -1, which SearchRandomTargetIndexes treats as
		// taking every match.
		if (m_MasterData.SkillEffectParam.Length >= 3) {
			m_RandomTargetNum = m_MasterData.SkillEffectParam[2];
		}
		m_BoardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
	}

	protected void SetTargetAreaIndexes( int centerIndex ) {
		m_TargetAreaIndexes.Clear();
		m_TargetAreaCenterIndex = centerIndex;
		PuzzlePointData target_point = new PuzzlePointData( m_TargetAreaCenterIndex );
		for (int i = 0, n = m_BasePoints.Count; i < n; i++) {
			int real_index = target_point.ShiftBoardIndex( (int)m_BasePoints[i].x, (int)m_BasePoints[i].y );
			if (real_index < 0) {
				continue;
			}
			m_TargetAreaIndexes.Add( real_index );
		}
	}

	protected List<int> SearchRandomTargetIndexes( int targetNum ) {
		// Zero returns null; a negative count skips the random pick and returns all matching
		// cells, which may be an empty list.
		if (targetNum == 0) {	// -1:全部も調べる
			return null;
		}
		int	target_count = m_TargetAreaIndexes.Count;
		if (target_count <= 0) {
			return null;
		}
		List<int>	target_indexes = new List<int>();
		for (int i = 0; i < target_count; i++) {
			if (IsEnableTarget( m_TargetAreaIndexes[i] )) {
				target_indexes.Add( m_TargetAreaIndexes[i] );
			}
		}
		if (targetNum > 0) {
			AppUtils.PickupRandomElements<int>( ref target_indexes, targetNum );
		}

		return target_indexes;
	}

	/// <summary>
	/// 有効なターゲットか
	/// </summary>
	protected virtual bool IsEnableTarget( int index ) {
		BasePiece piece = m_BoardManager.GetPieceByIndex( index );
		if (piece == null) {
			return false;
		}
		if (piece.DeletablePiece == false) {
			return false;
		}
		// RandomColor matches any deletable piece, whatever its colour.
		if (m_TargetColor == BasePiece.PieceColor.RandomColor) {
			return true;
		}
		return piece.IsSameColor( m_TargetColor );
	}
}
