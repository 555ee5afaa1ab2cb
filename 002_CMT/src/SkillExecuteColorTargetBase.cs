/*
 * Base for skills aimed at a piece colour: it exposes the target and execute colours to derived
 * classes and turns a colour index from master data into a colour, while every lifecycle override
 * is left empty.
 */
using UnityEngine;

/// <summary>
/// スキル制御色を対象とする基底クラス
/// </summary>
public class SkillExecuteColorTargetBase : SkillExecuteTargetBase {
	public BasePiece.PieceColor	m_TargetColor { get; protected set; }
	public BasePiece.PieceColor	m_ExecuteColor{ get; protected set; }

	/// <summary>
	/// 初期化：固有
	/// </summary>
	/// 
	protected override void InitExecuteTargetSub() {
	}

	protected override void ReserveExecuteTarget() {
	}

	//=========================================================================
	/// <summary>
	/// ターゲットインデックスの追加
	/// </summary>
	public override void AddExecuteTarget() {
	}

	//=========================================================================
	/// <summary>
	/// インデックス指定のターゲットを実行
	/// </summary>
	/// <param name="index">Index.</param>
	public override void ExecuteTargetIndexes( int[] index ) {
	}

	/// <summary>
	///	ターゲット色取得
	/// </summary>
	protected BasePiece.PieceColor	GetTargetColor( int colorIndex, int withoutColor = -1 ) {
		// ランダム色
		if (colorIndex >= 6) {
			colorIndex = (int)BasePiece.GetRandomPieceColor();
			// A random draw equal to withoutColor moves to the next colour index, wrapping at
			// GetMaxColorNum: a draw of 4 with withoutColor 4 and 5 colours gives 0. The default
			// -1 never matches.
			if (withoutColor == colorIndex) {
				colorIndex = (colorIndex + 1) % BasePiece.GetMaxColorNum();
			}
		}
		return (BasePiece.PieceColor)colorIndex;
	}
}
