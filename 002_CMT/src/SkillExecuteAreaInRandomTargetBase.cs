/*
 * Picks a random subset of board cells from an area laid out around a center cell. Initialization
 * reads the pick count from the second skill effect parameter and caches the board manager.
 * SetTargetAreaIndexes fills m_TargetAreaIndexes from the base class offsets. One of the two
 * search methods then filters that list and trims it to the requested count. SetTargetAreaIndexes
 * must run before either search, since both read only the list it builds.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 一定の範囲内の一定数のピースが消えるスキル実行対象の探索機能を提供する基底クラス
/// 周囲ランダム消し、範囲ランダム消し
/// 周囲ランダム多色化、範囲ランダム多色化
/// </summary>
public class SkillExecuteAreaInRandomTargetBase : SkillExecuteAreaTargetBase
{
	//! 探索対象の初期化系
	protected override void InitExecuteTargetSub()
	{
		// The base call fills m_BasePoints, which SetTargetAreaIndexes reads; without it that list
		// stays null.
		base.InitExecuteTargetSub ();
		
		m_RandomTargetNum = m_MasterData.SkillEffectParam[1];
		m_BoardManager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
	}
	
	//! 範囲指定検索
	protected void SetTargetAreaIndexes( int centerIndex )
	{
		// Clearing first makes each call replace the previous area rather than append to it.
		m_TargetAreaIndexes.Clear();

		m_TargetAreaCenterIndex = centerIndex;

		var point = new PuzzlePointData( m_TargetAreaCenterIndex );
		for ( int i = 0, max = m_BasePoints.Count; i < max; ++i )
		{
			// Each offset is applied to the center point, and a negative result is dropped, so an
			// area near the edge yields fewer cells.
			int index = point.ShiftBoardIndex( (int)m_BasePoints[i].x, (int)m_BasePoints[i].y );
			if ( index < 0 ) continue;	// はみ出す特殊処理はない

			m_TargetAreaIndexes.Add ( index );
		}
	}

	//! 範囲内からランダムに選択
	protected List<int> SearchRandomTargetIndexes( int targetNum )
	{
		int totalNum = m_TargetAreaIndexes.Count;
		// Returns null when no area is set, but an empty list when cells exist and none pass the
		// filter; callers must handle both.
		if ( totalNum <= 0 ) return null;

		var rangeIndexes = new List<int>();
		for( int i = 0; i < totalNum; ++i )
		{
			if ( IsEnableTarget( m_TargetAreaIndexes[i] ) )
			{
				rangeIndexes.Add ( m_TargetAreaIndexes[i] );
			}
		}

		// The filtered candidates go by ref to the picker together with targetNum, and the list it
		// leaves is what the caller gets.
		AppUtils.PickupRandomElements( ref rangeIndexes, targetNum );

		return rangeIndexes;
	}
	//! 範囲内からランダムに選択（煉瓦・基底だけとか）
	protected List<int> SearchRandomTargetIndexesFromNormalPiece( int targetNum )
	{
		int totalNum = m_TargetAreaIndexes.Count;
		if ( totalNum <= 0 ) return null;

		var rangeIndexes = new List<int>();
		for( int i = 0; i < totalNum; ++i )
		{
			// Unlike SearchRandomTargetIndexes, this filters on IsNormalPiece, so cells failing
			// any of its three checks are never picked.
			if ( IsNormalPiece( m_TargetAreaIndexes[i] ) )
			{
				rangeIndexes.Add ( m_TargetAreaIndexes[i] );
			}
			else Debug.Log ( m_TargetAreaIndexes[i] + "は範囲がいであった" );
		}
		
		AppUtils.PickupRandomElements( ref rangeIndexes, targetNum );
		
		return rangeIndexes;
	}

	//! まだ消す前のピースに反応するか
	protected virtual bool IsEnableTarget( int index )
	{
		var piece = m_BoardManager.GetPieceByIndex( index );
		// Empty cells are never candidates.
		if ( piece == null ) return false;
		
		return piece.DeletablePiece;
	}
	
	//! 普通のピースであるか（岩系のピースでない＝ランダム検索でその岩アイテムが消えない）
	protected virtual bool IsNormalPiece( int index )
	{
		var board = m_BoardManager.GetBoardByIndex( index );
		if ( board == null || board.Piece == null ) return false;
		
		// All three must hold: the board is normal, its piece matches RandomColor without binding,
		// and the piece itself is normal.
		if ( board.IsNormalBoard && board.IsMatchingPieceWithoutBinding(BasePiece.PieceColor.RandomColor) && board.Piece.IsNormalPiece )
		{
			return true;
		}

		return false;
	}
	
	//! 範囲指定するときの真ん中になる添字
	protected int m_TargetAreaCenterIndex;
	//! 範囲内のindex
	protected List<int> m_TargetAreaIndexes = new List<int>();
	
	//! 削除対象数
	protected int m_RandomTargetNum;
	//! 現在動作中の盤面管理者
	protected PuzzleBoardManager m_BoardManager;
}
