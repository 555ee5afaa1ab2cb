/*
 * Base for skills aimed at board gimmicks. InitExecuteTargetSub defaults the gimmick type to None
 * and the hits per target to 1, and derived classes can change both through the protected setters.
 * ExecuteTargetIndexes looks up a gimmick of that kind at each given index and damages it, and
 * GetTargetGimicIndexes hands random target selection to SkillExecUtils.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スキル制御ギミックを対象とする基底クラス
/// </summary>
public class SkillExecuteGimicTargetBase : SkillExecuteTargetBase {
	public PuzzleSetting.BoardBitType	targetGimicType {get; protected set;}
	public int							subLife {get; protected set;}

	/// <summary>
	/// 初期化：固有
	/// </summary>
	/// 
	protected override void InitExecuteTargetSub() {
		targetGimicType = PuzzleSetting.BoardBitType.None;
		subLife         = 1;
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
	/// <param name="index">Index.</param>
	public override void ExecuteTargetIndexes( int[] index ) {
		if (index == null) {
			return;
		}
		// The kind is resolved once, so every index is checked for the same gimmick kind.
		BaseGimic.Kind	gimic_kind = BaseGimic.ConvertBoardBitToKind( targetGimicType );
		for (int i = 0, n = index.Length; i < n; i++) {
			BaseGimic		gimic = SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().GetGimicOnBoard( index[i], gimic_kind );
			if (gimic != null) {
				// Hits stop early once the gimmick is deleted, so subLife 3 on a gimmick that is
				// deleted after 2 hits calls OnDamagedBySkill twice.
				for (int j = 0; j < subLife; j++) {
					gimic.OnDamagedBySkill();
					if (gimic.IsDeleted) {
						break;
					}
				}
			}
		}
	}

		// ターゲットピースIndex検索
	protected virtual List<int>		GetTargetGimicIndexes( PuzzleSetting.BoardBitType gimicBit, int targetNum ) {
		SkillExecParamData	exec_param = m_MasterData.ExecParamData;
		return SkillExecUtils.GetRandomGimicTargetCenterIndexes( gimicBit, targetNum );
	}
}
