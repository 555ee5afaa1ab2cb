/*
 * Places line targets of the Stripe kind on randomly chosen board positions. ReserveExecuteTarget
 * decides how many centres each AddExecuteTarget call uses, and unless the timing is MatchAndFall
 * it draws SkillEffectParam[1] random centres in advance into reserveTargetIndexes. Each
 * AddExecuteTarget call takes its share from that reserve at the shared cursor
 * reserveTargetUseIndex, or draws a fresh list when no reserve exists. CreateTargetData turns each
 * centre into line index sets, and calls stop adding once executeNum entries exist.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スキル実行対象指定(番号：10→ランダムに１列削除範囲)
/// </summary>
public class SkillExecuteTarget010 : SkillExecuteLineTargetBase {
	protected override CardSkillDefine.SlillLineKind lineKind { get { return CardSkillDefine.SlillLineKind.Stripe; } }

	/// <summary>
	/// 初期化：固有
	/// </summary>
	protected override void InitExecuteTargetSub() {
		base.InitExecuteTargetSub();
		executeNum = m_MasterData.SkillEffectParam[1];
		// With NoWait timing every target goes into one entry, so only one call is allowed.
		if (m_MasterData.ExecTiming == CardSkillDefine.SkillExecDelayTiming.NoWait) {
			executeNum = 1;
		}
	}

		// ターゲットピースのランダムIndex取得
	private List<int> GetTargetCenterIndexes( int targetNum ) {
		SkillExecParamData	exec_param = m_MasterData.ExecParamData;
		return SkillExecUtils.GetRandomPieceTargetCenterIndexes( targetNum );
	}

	protected override void ReserveExecuteTarget() {
		base.ReserveExecuteTarget();
		int		target_num = m_MasterData.SkillEffectParam[1];
		searchTargetNum = target_num;
		// For example, SkillEffectParam[1] of 3 with executeNum 3 gives one centre per call from a
		// reserve of 3; with executeNum 1, all 3 are used in one call.
		if (executeNum > 1) {
			 searchTargetNum = 1;	// ターン制御が複数になる場合は１発生ごとのターゲット数
		}
		if (m_MasterData.ExecTiming != CardSkillDefine.SkillExecDelayTiming.MatchAndFall) {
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
		// Clamps to the centres left after the cursor: a list of 3 with use_index 2 and target_num
		// 2 gives 1, while use_index 3 gives 0 and therefore an error.
		if (indexes == null || indexes.Count <= use_index) {
			target_num = 0;
		} else if (indexes.Count < target_num + use_index) {
			target_num = indexes.Count - use_index;
		}
		if (target_num < 0) {
			target_num = 0;
		}
		// The cursor also advances when a fresh list was drawn and read from 0.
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

		// A centre whose lines all fall off the board yields null and is skipped by
		// AddExecuteTarget.
		if (data.targetNum <= 0) {
			data = null;
		}

		return data;
	}
}
