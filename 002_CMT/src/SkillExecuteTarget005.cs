/*
 * Builds a single line-shaped target of the StripeN kind around the piece that fired the skill.
 * InitExecuteTargetSub fixes executeNum at 1, so only the first successful AddExecuteTarget call
 * adds an entry, and later calls return at the count check. Each line group of base points becomes
 * its own index set, with off-board cells dropped.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スキル実行対象指定(番号：５→一列削除範囲)
/// </summary>
public class SkillExecuteTarget005 : SkillExecuteLineTargetBase {
	protected override CardSkillDefine.SlillLineKind lineKind { get { return CardSkillDefine.SlillLineKind.StripeN; } }

	//=========================================================================
	/// <summary>
	/// 初期化：固有
	/// </summary>
	protected override void InitExecuteTargetSub() {
		base.InitExecuteTargetSub();
		// The count is fixed at 1 whatever SkillEffectParam holds.
		executeNum = 1;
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
		int					target_count = 0;

		// ターゲットデータ追加
		data.SetCenter( m_SkillPieceIndex );
		if (m_BasePoints != null) {
			for (int i = 0, n = m_BasePoints.Count; i < n; i++) {
				Vector2[]	point_array = m_BasePoints[i];
				if (point_array == null) {
					continue;		// ありえない
				}
				List<int>	indexes = new List<int>();
				for (int j = 0, k = point_array.Length; j < k; j++) {
					int	index = data.targetCenterPoint.ShiftBoardIndex( (int)point_array[j].x, (int)point_array[j].y );
					if (index < 0) {
						continue;
					}
					indexes.Add( index );
				}
				if (indexes.Count > 0) {
					data.AddTargetIndexes( indexes.ToArray() );
					target_count++;
				}
			}
		}
		// When every line falls off the board, the error flag is set and executeTargetDatas stays
		// empty, so a later call builds the entry again from the same centre.
		isTargetError = (target_count <= 0);
		if (isTargetError) {
			return;
		}

		// 追加
		executeTargetDatas.Add( new SkillTargetsData[] { data } );
	}
}
