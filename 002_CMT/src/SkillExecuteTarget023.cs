/*
 * Places one StripeN line target on a centre taken from the master data's FixedTargetIndexes.
 * executeNum and the per-call count are both 1. The private cursor m_NextTargetCenterIndex moves
 * past each centre tried, so a call whose centre yields no line sets isTargetError and the next
 * call tries the following index. CreateTargetData keeps a line only when at least one of its
 * cells is on a normal board.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スキル実行対象指定(番号：23→指定一列削除範囲)
/// </summary>
public class SkillExecuteTarget023 : SkillExecuteLineTargetBase {
	protected override CardSkillDefine.SlillLineKind lineKind { get { return CardSkillDefine.SlillLineKind.StripeN; } }

	/// <summary>
	/// Index into FixedTargetIndexes of the next centre to try; it starts at 0 and only moves
	/// forward.
	/// </summary>
	private int	m_NextTargetCenterIndex;

	//=========================================================================
	/// <summary>
	/// 初期化：固有
	/// </summary>
	protected override void InitExecuteTargetSub() {
		base.InitExecuteTargetSub();
		executeNum = 1;
		m_NextTargetCenterIndex = 0;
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

		int		target_num = 1;	// は常に１
		List<int>	indexes = m_MasterData.FixedTargetIndexes;
		int			use_index = 0;
		// A null list, or a cursor already at the end of the list, leaves target_num at 0, so no
		// entry is added and the call reports an error.
		if (indexes == null) {
			target_num = 0;
		} else if (indexes.Count < m_NextTargetCenterIndex + target_num) {
			target_num = indexes.Count - m_NextTargetCenterIndex;
		}

		List<SkillTargetsData>	datas = new List<SkillTargetsData>();
		for (int i = 0; i < target_num; i++) {
			SkillTargetsData	data = CreateTargetData( indexes[m_NextTargetCenterIndex] );
			if (data != null) {
				datas.Add( data );
			}
			m_NextTargetCenterIndex++;
		}
		isTargetError = (datas.Count <= 0);
		if (isTargetError == false) {
			executeTargetDatas.Add( datas.ToArray() );
		}

		datas = null;
		indexes = null;
	}

	protected SkillTargetsData	CreateTargetData( int centerIndex ) {
		PuzzleBoardManager	board_manager =SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance();

		SkillTargetsData	data = new SkillTargetsData();

		data.SetCenter( centerIndex );
		if (m_BasePoints != null) {
			for (int i = 0, n = m_BasePoints.Count; i < n; i++) {
				Vector2[]	point_array = m_BasePoints[i];
				if (point_array == null) {
					continue;		// ありえない
				}
				int			target_count = 0;
				List<int>	indexes = new List<int>();
				for (int j = 0, k = point_array.Length; j < k; j++) {
					int	index = data.targetCenterPoint.ShiftBoardIndex( (int)point_array[j].x, (int)point_array[j].y );
					if (index < 0) {
						continue;
					}
					BaseBoard	board = board_manager.GetBoardByIndex( index );
					if (board != null && board.IsNormalBoard) {		// 画面として有効なボード にターゲットが１つでもあれば発動
						target_count++;
					}
					indexes.Add( index );
				}
				// All on-board cells of the line are kept, including ones on boards that are not
				// normal, as long as at least one normal board was found.
				if (target_count > 0) {
					data.AddTargetIndexes( indexes.ToArray() );
				}
				indexes.Clear();
				indexes = null;
			}
		}

		if (data.targetNum <= 0) {
			data = null;
		}

		return data;
	}
}
