/*
 * Turns the skill's effect parameters into a list of cell offsets, the area's width and height,
 * and its lower-left offset. It also supplies the geometry that places the area on the board and
 * its effects on screen. InitExecuteTargetSub sets every field the other methods read, once per
 * InitTarget. ConvertCenterIndex clamps a chosen center so the whole area stays inside the board
 * limits. Execution damages the pieces at the given indexes, and both position getters shift the
 * base result by half a cell when a side is even.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 一定の範囲に消えるスキル実行対象の探索機能を提供する基底クラス
/// 周囲消し、列数指定消し、行数指定消し、指定範囲消し、
/// 色消し、多色化
/// </summary>
public class SkillExecuteAreaTargetBase : SkillExecuteTargetBase
{
	//! 消える範囲のオフセット
	protected List<Vector2> m_BasePoints;
	protected int m_AreaWidth;
	protected int m_AreaHeight;
	protected Vector2 m_LeftBottomOffsetPoint = Vector2.zero;
	
	//! 演出で使う位置の修正オフセット
	public Vector2 centerPixelOffsetPosition{ get; protected set; }
	//! 範囲の半分のサイズ
	public Vector2 areaHalfSize{ get; protected set; }
	
//-----------------------------------------------
	//! 探索対象の初期化系
	protected override void InitExecuteTargetSub()
	{
		int x, y;
		m_BasePoints = SkillExecUtils.GetAreaDeleteTargetBasePoints( m_MasterData.SkillEffectParam, out m_AreaWidth, out m_AreaHeight, out x, out y );
		m_LeftBottomOffsetPoint = new Vector2( (float)x, (float)y );

		// An odd side has a middle cell, so there is no shift; an even side's middle falls between
		// cells. Example: width 4 and height 3 give (-0.5, 0).
		centerPixelOffsetPosition = new Vector2( (m_AreaWidth & 1) != 0 ? 0f : -0.5f, (m_AreaHeight & 1) != 0 ? 0f : 0.5f );
		// Example: width 4 and height 3 give (2, 1.5).
		areaHalfSize = new Vector2( (float)m_AreaWidth * 0.5f, (float)m_AreaHeight * 0.5f );
	}

	//! 実行対象の予約情報を設定
	protected override void ReserveExecuteTarget()
	{
	}

	//! 検索対象より範囲が広い見た目（とか）追加範囲対象の検索
	public override void AddExecuteTarget()
	{
	}

	// 指定範囲を実行（削除か、はたまた多色化か）
	public override void ExecuteTargetIndexes( int[] indexes )
	{
		SkillExecUtils.DamagedPieces ( indexes );
	}

	//! 中心にかけるオフセットをかけて左下の開始位置を、左下基準に±X分ずらした場所に移動
	protected int ConvertCenterIndex( int centerIndex )
	{
		var offsetPoint = m_LeftBottomOffsetPoint;
		int x, y;
		ConvertCenterPointLeftBottom( centerIndex, offsetPoint, out x, out y );
		// Upper bounds are applied before lower bounds, so an area wider than the board ends with
		// x at 0. The start row is never below 1.
		if ( x + m_AreaWidth > PuzzleSetting.PUZZLE_HORIZONTAL_LIMIT_X + 1 ) x = PuzzleSetting.PUZZLE_HORIZONTAL_LIMIT_X + 1 - m_AreaWidth;
		if ( x < 0 ) x = 0;
		if ( y + m_AreaHeight > PuzzleSetting.PUZZLE_VERTICAL_LIMIT_Y ) y = PuzzleSetting.PUZZLE_VERTICAL_LIMIT_Y - m_AreaHeight;
		if ( y < 1 ) y = 1;
		// Subtracting the offset back turns the clamped lower-left start into a center index that
		// the area offsets can be shifted from.
		return PuzzlePointData.GetBoardIndexByPoint( x - (int)offsetPoint.x, y - (int)offsetPoint.y );
	}
	
	//! 中心から幅の半分とかを使って、左下のindexを作る
	protected void ConvertCenterPointLeftBottom( int index, Vector2 leftBottomPoint, out int x, out int y )
	{
		// Adds the offset to the column and row of index.
		x = PuzzlePointData.GetLineX ( index ) + (int)leftBottomPoint.x;
		y = PuzzlePointData.GetLineY ( index ) + (int)leftBottomPoint.y;
	}

	//! ターゲットの中央位置を取得
	public override Vector3 GetTargetCenterPosition( int execIndex, int subIndex, int minIndex = -1 )
	{
		var position = base.GetTargetCenterPosition ( execIndex, subIndex, minIndex );

		var offset = centerPixelOffsetPosition;
		// The half-cell shift is scaled by 66, so (-0.5, 0) moves the position by -33 on x.
		offset.x *= 66f;
		offset.y *= 66f;

		position.x += offset.x;
		position.y += offset.y;

		return position;
	}

	//! 対応しているピースの位置を取得
	public override Vector3 GetSkillPieceCenterPosition()
	{
		var position = base.GetSkillPieceCenterPosition ();
		
		var offset = centerPixelOffsetPosition;
		// Same scaling as GetTargetCenterPosition, applied to the position of the piece that used
		// the skill.
		offset.x *= 66f;
		offset.y *= 66f;
		
		position.x += offset.x;
		position.y += offset.y;
		
		return position;
	}
}
