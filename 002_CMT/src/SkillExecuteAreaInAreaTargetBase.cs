/*
 * Sets up a skill target made of two rectangular shapes read from the master data: an outer search
 * area from SkillEffectParam[0] and a smaller inner execution area from SkillEffectParam[1].
 * InitExecuteTargetSub must run first. It fills the outer shape into the inherited base fields and
 * the inner shape into this class's fields, and it derives the display offset and half size from
 * the inner size. GetAreaInAreaCenterIndexes then slides the inner area over every position that
 * fits inside the outer one and keeps the positions that hold a deletable piece.
 * GetRandomAreaInAreaCenterIndexes draws a random subset of those positions, and execution damages
 * only the pieces whose indexes it is given.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スキル制御エリア・インのエリアを対象とする基底クラス
/// </summary>
public class SkillExecuteAreaInAreaTargetBase : SkillExecuteAreaTargetBase {
	/// <summary>
	/// Inner area shape and size, filled from SkillEffectParam[1] by InitExecuteTargetSub; this
	/// stays null until that call.
	/// </summary>
	protected List<Vector2>		m_ExecAreaBasePoints = null;
	protected int				m_ExecAreaWidth;
	protected int				m_ExecAreaHeight;
	protected Vector2			m_ExecLeftBottomOffsetPoint = Vector2.zero;

	//=========================================================================
	/// <summary>
	/// 初期化：固有
	/// </summary>
	/// 
	protected override void InitExecuteTargetSub() {
		int	 offset_x, offset_y;
		m_BasePoints = SkillExecUtils.GetAreaDeleteTargetBasePoints(
						m_MasterData.SkillEffectParam[0],
						out m_AreaWidth, out m_AreaHeight,
						out offset_x, out offset_y );
		m_LeftBottomOffsetPoint = new Vector2( offset_x, offset_y );

		m_ExecAreaBasePoints = SkillExecUtils.GetAreaDeleteTargetBasePoints(
						m_MasterData.SkillEffectParam[1],
						out m_ExecAreaWidth, out m_ExecAreaHeight,
						out offset_x, out offset_y );
		m_ExecLeftBottomOffsetPoint = new Vector2( offset_x, offset_y );

		// Even sizes have no centre cell, so the centre is shifted half a cell: width 4 gives x
		// -0.5 and height 4 gives y +0.5, while width 3 or height 3 gives 0.
		centerPixelOffsetPosition = new Vector2(
										( m_ExecAreaWidth & 1 ) != 0 ? 0f : -0.5f,
										( m_ExecAreaHeight & 1 ) != 0 ? 0f :  0.5f );
		areaHalfSize = new Vector2(
										( m_ExecAreaWidth * 0.5f ),
										( m_ExecAreaHeight * 0.5f ) );
	}

	protected override void ReserveExecuteTarget() {
	}

	//=========================================================================
	/// <summary>
	/// ターゲットインデックスの追加
	/// </summary>
	public override void AddExecuteTarget() {
	}

	/// <summary>
	/// インデックス指定のターゲットを実行
	/// </summary>
	/// <param name="indexes">Indexes.</param>
	public override void ExecuteTargetIndexes( int[] indexes ) {
		SkillExecUtils.DamagedPieces( indexes );
	}

	protected List<int> GetAreaInAreaCenterIndexes( int baseCenterIndex ) {
		Vector2 lb_offset_point= m_LeftBottomOffsetPoint;
		int		start_x, start_y;
		ConvertCenterPointLeftBottom( baseCenterIndex, lb_offset_point, out start_x, out start_y );

		// The inner area fits at (outer - inner + 1) starting columns: outer width 5 and inner
		// width 3 from start_x 2 give end_x 4, so x 2, 3 and 4 are tried.
		int end_x = start_x + ( m_AreaWidth - m_ExecAreaWidth );
		if (end_x < start_x) {	// 大きさが逆な場合はありえない設定
			end_x = start_x;
		}
		int end_y = start_y + ( m_AreaHeight - m_ExecAreaHeight );
		if (end_y < start_y) {
			end_y = start_y;
		}

		int	ei, ej;
		List<int>	center_indexes = new List<int>();
		for (ej = start_y; ej <= end_y; ej++) {
			// The stored value is ei plus the index of row ej moved back by the inner area's
			// left-bottom offset, not the left-bottom corner that is tested below.
			int  board_index = PuzzlePointData.GetBoardIndexByPoint( -(int)m_ExecLeftBottomOffsetPoint.x, ej - (int)m_ExecLeftBottomOffsetPoint.y );
			for (ei = start_x; ei <= end_x; ei++) {
				if (m_IsExistDeleteTarget( ei, ej, m_ExecAreaWidth, m_ExecAreaHeight )) {
					center_indexes.Add( ei + board_index );
				}
			}
		}

		return center_indexes;
	}

	protected List<int> GetRandomAreaInAreaCenterIndexes( int baseCenterIndex, int targetNum ) {
		int[] re_indexes = AppUtils.GetRandomElements<int>( GetAreaInAreaCenterIndexes( baseCenterIndex ), targetNum );
		if (re_indexes == null) {
			return null;
		}
		return new List<int>( re_indexes );
	}

	// 削除対象が存在するかを判定する
	protected virtual bool	m_IsExistDeleteTarget( int sx, int sy, int width, int height ) {
		PuzzleBoardManager	board_manager = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();
		// Scans width by height cells rightward and upward from (sx, sy) and stops at the first
		// deletable piece; a zero width or height returns false.
		for (int i = 0; i < height; i++) {
			int	y = PuzzlePointData.GetBoardIndexByPoint( sx, sy + i );
			for (int j = 0; j < width; j++) {
				BasePiece	piece;
				piece = board_manager.GetPieceByIndex( j + y );
				if (piece != null && piece.DeletablePiece) {
					return true;
				}
			}
		}
		return false;
	}
}
