/*
 * Places a single StripeN line target on a random board position. executeNum and searchTargetNum
 * are both fixed at 1, so only the first successful AddExecuteTarget call adds an entry, using one
 * centre. ReserveExecuteTarget still draws SkillEffectParam[1] random centres ahead of time unless
 * the timing is MatchAndFall. AddExecuteTarget reads from that reserve at reserveTargetUseIndex
 * and draws one fresh centre when no reserve exists.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スキル実行対象指定(番号：14→ランダムに一列削除範囲)
/// </summary>
public class SkillExecuteTarget014 : SkillExecuteLineTargetBase {
	protected override CardSkillDefine.SlillLineKind lineKind { get { return CardSkillDefine.SlillLineKind.StripeN; } }

	/// <summary>
	/// 初期化：固有
	/// </summary>
	protected override void InitExecuteTargetSub() {
		base.InitExecuteTargetSub();
		executeNum = 1;
	}

		// ターゲットピースのランダムIndex取得
	private List<int> GetTargetCenterIndexes( int targetNum ) {
		SkillExecParamData	exec_param = m_MasterData.ExecParamData;
		return SkillExecUtils.GetRandomPieceTargetCenterIndexes( targetNum );
	}

	protected override void ReserveExecuteTarget() {
		base.ReserveExecuteTarget();
		int		target_num = m_MasterData.SkillEffectParam[1];
		searchTargetNum = 1;	// 常に
		if (m_MasterData.ExecTiming != CardSkillDefine.SkillExecDelayTiming.MatchAndFall) {
			// With a reserve of 3, a call whose centre yields no line leaves no entry but still
			// moves the cursor, so the next call tries the second centre.
			reserveTargetIndexes = GetTargetCenterIndexes( target_num );
		}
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

		int		target_num = searchTargetNum;
		List<int>	indexes = reserveTargetIndexes;
		int		use_index = reserveTargetUseIndex;
		if (indexes == null) {
			indexes = GetTargetCenterIndexes( target_num );
			// すでにリザーブで消費したと判定し０から使用しない（これをしないとリザーブと２つ設定されてしまう）
			use_index = 0;	
		}
		// Clamps to the centres remaining: with a reserve of 2 and use_index 2, target_num becomes
		// 0, no entry is added and isTargetError is set.
		if (indexes == null || indexes.Count <= use_index) {
			target_num = 0;
		} else if (indexes.Count < target_num + use_index) {
			target_num = indexes.Count - use_index;
		}
		if (target_num < 0) {
			target_num = 0;
		}
		reserveTargetUseIndex += target_num;

		List<SkillTargetsData>	datas = new List<SkillTargetsData>();
		for (int i = 0; i < target_num; i++) {
			SkillTargetsData	data = CreateTargetData( indexes[use_index + i] );
			if (data == null) {
				continue;
			}

			datas.Add( data );
		}
		isTargetError = (datas.Count <= 0);
		if (isTargetError == false) {
			executeTargetDatas.Add( datas.ToArray() );
		}

		datas = null;
		indexes = null;
	}

	protected SkillTargetsData	CreateTargetData( int centerIndex ) {
		SkillTargetsData	data = new SkillTargetsData();

		data.SetCenter( centerIndex );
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
				}
			}
		}

		// Null when every line of this centre lies off the board.
		if (data.targetNum <= 0) {
			data = null;
		}

		return data;
	}
}
