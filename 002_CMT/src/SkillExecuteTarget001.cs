/*
 * Line-shaped target centred on the piece that fired the skill, with the line shape chosen by
 * lineKind. Each AddExecuteTarget call builds one entry in which every line group of base points
 * becomes a separate index set. Entries are added until SkillEffectParam[1] of them exist. A call
 * that finds no on-board cell sets isTargetError and adds nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillExecuteTarget001 : SkillExecuteLineTargetBase {
	/// <summary>
	/// Derived classes override only this property, so they share every step below.
	/// </summary>
	protected override CardSkillDefine.SlillLineKind lineKind { get { return CardSkillDefine.SlillLineKind.Stripe; } }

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
				// A line lying entirely off the board contributes no set and does not count toward
				// target_count.
				if (indexes.Count > 0) {
					data.AddTargetIndexes( indexes.ToArray() );
					target_count++;
				}
			}
		}
		isTargetError = (target_count <= 0);
		if (isTargetError) {
			return;
		}

		// 追加
		executeTargetDatas.Add( new SkillTargetsData[] { data } );
	}
}
