/*
 * Targets an area shape placed at a centre converted from the skill piece's index, adding one
 * entry per AddExecuteTarget call up to SkillEffectParam[1] entries. All on-board cells of the
 * shape form a single index set.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スキル実行対象指定(番号：7→任意の大きさの削除範囲)
/// </summary>
public class SkillExecuteTarget007 : SkillExecuteAreaTargetBase {
	/// <summary>
	/// 初期化：固有
	/// </summary>
	protected override void InitExecuteTargetSub() {
		base.InitExecuteTargetSub();
		executeNum = m_MasterData.SkillEffectParam[1];
	}

	//=========================================================================
	/// <summary>
	/// ターゲットインデックスの追加
	/// </summary>
	public override void AddExecuteTarget() {
		isTargetError = false;

		// 実行数に達している場合は追加しない
		if (executeTargetDatas.Count >= executeNum) {
			return;
		}

		SkillTargetsData	data = new SkillTargetsData();

		// The centre is ConvertCenterIndex of the skill piece index rather than the index itself,
		// and every base point is shifted from that centre.
		data.SetCenter( ConvertCenterIndex( m_SkillPieceIndex ) );
		if (m_BasePoints != null) {
			List<int>	indexes = new List<int>();
			for (int i = 0, n = m_BasePoints.Count; i < n; i++) {
				int	index = data.targetCenterPoint.ShiftBoardIndex( (int)m_BasePoints[i].x, (int)m_BasePoints[i].y );
				if (index < 0) {
					continue;
				}
				indexes.Add( index );
			}
			if (indexes.Count > 0) {
				data.AddTargetIndexes( indexes.ToArray() );
			}
		}
		// The entry is rejected when no point of the shape lands on the board.
		isTargetError = (data.targetNum <= 0);
		if (isTargetError) {
			return;
		}

		// 追加
		executeTargetDatas.Add( new SkillTargetsData[] { data } );
	}
}
