/*
 * Builds line offsets from the subclass's lineKind and the skill effect parameters. Executed index
 * groups are handed to the line delete animator.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 直線に消すスキル実行対象の探索機能を提供する基底クラス
/// 横消し、縦消し、ロケット、Tの字消しを継承して違いはスキル効果だけで
/// 残りはかぶってるところを除外するだけ
/// </summary>
public class SkillExecuteLineTargetBase : SkillExecuteTargetBase
{
	//! 消える線のオフセット
	protected List<Vector2[]> m_BasePoints;
	
	//! 消す線の種類
	protected virtual CardSkillDefine.SlillLineKind lineKind{ get{ return CardSkillDefine.SlillLineKind.None; } }
//-----------------------------------------------
	//! 探索対象の初期化系
	protected override void InitExecuteTargetSub()
	{
		// lineKind returns None here, so a subclass must override it to get its own line shape.
		m_BasePoints = SkillExecUtils.GetLineDeleteTargetBasePoints( lineKind, m_MasterData.SkillEffectParam );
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
		SkillDeleteLineAnimator.DeleteTargets( indexes );
	}
}
