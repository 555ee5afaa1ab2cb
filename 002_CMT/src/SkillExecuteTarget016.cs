/*
 * Places area-shaped targets on randomly chosen board positions. ReserveExecuteTarget sets how
 * many centres each AddExecuteTarget call uses, and unless the timing is MatchAndFall it draws
 * SkillEffectParam[1] random centres ahead of time. AddExecuteTarget consumes them through the
 * shared cursor reserveTargetUseIndex, or draws a fresh list when none were reserved. Each centre
 * becomes one index set covering the whole shape, and entries stop at executeNum.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スキル実行対象指定(番号：16→ランダムに指定された大きさの削除範囲)
/// </summary>
public class SkillExecuteTarget016 : SkillExecuteAreaTargetBase {
	/// <summary>
	/// 初期化：固有
	/// </summary>
	protected override void InitExecuteTargetSub() {
		base.InitExecuteTargetSub();
		executeNum = m_MasterData.SkillEffectParam[1];
		// NoWait puts every target in one entry by allowing a single call.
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
		// With more than one entry, each call places one area: SkillEffectParam[1] of 4 with
		// executeNum 4 gives four calls of one centre each.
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
		// For example, a list of 4 with use_index 3 and target_num 2 leaves target_num at 1.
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

		// The random index goes through ConvertCenterIndex before the base points are shifted from
		// it.
		data.SetCenter( ConvertCenterIndex( centerIndex ) );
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

		// A centre with no on-board cell gives null and is skipped by AddExecuteTarget.
		if (data.targetNum <= 0) {
			data = null;
		}

		return data;
	}
}
