/*
 * Score board whose Initialize assigns targets by position, using each clear entry's index as the
 * target id, so callers address score targets by index. Unlike the base version, it keeps entries
 * with a zero target count and returns early on an empty array.
 */
using UnityEngine;

/// <summary>
/// スコアクリアのボード. 現状ではスコアクリアは全てレイヤータイルにしか掛かっていないため、
/// 背景の見た目もレイヤータイルのみのものになっています.
/// </summary>
public class ScoreMissionBoard : MissionBoard {
	//--------------------------------------------------
	// Initialize
	//--------------------------------------------------
	public override void Initialize( ClearTargetData[] clearDatas ) {
		if ( clearDatas == null )
		{
			return;
		}

		if ( clearDatas.Length <= 0 ) {
			return;
		}

		if ( m_Targets == null ) {
			return;
		}

		int countMax = m_Targets.Length;
		int targetCount = 0;
		for ( int i=0; i<clearDatas.Length; i++ ) {
			// ターゲット数を超えた分は対象外にする
			if ( targetCount >= countMax ) {
				break;
			}
			// The id is the entry index i and the sub index is addLife, so the third entry gets id
			// 2.
			m_Targets[targetCount].Init( i, clearDatas[i].targetData.addLife, null, clearDatas[i].targetNum );
			targetCount++;
		}

		// 余りターゲットを画面から見えないように.
		for ( int i=targetCount; i < m_Targets.Length; i++ ) {
			// Slots beyond the number of entries are deactivated.
			m_Targets[i].SetEnable( false );
		}
	}

	//--------------------------------------------------
	// Methods
	//--------------------------------------------------
	public override void Copy( MissionBoard srcBoard ) {
		if ( srcBoard == null ) {
			return;
		}

		// Mirrors the source board slot by slot, the same way as the base Copy but without
		// logging.
		for ( int i=0, countMax=m_Targets.Length; i<countMax; i++ ) {
			MissionTarget srcTarget = srcBoard.GetMissionTargetByIndex( i );
			if ( srcTarget == null ) {
				continue;
			}

			// アクティブ状態を同期
			m_Targets[i].SetEnable( srcTarget.IsActive );

			// クローンと同値にしないと画像の外枠が変わるので明示的に。
			if ( srcTarget.IsActive ) {
				m_Targets[i].Copy( srcTarget );
			}
		}
	}
}
