/*
 * Base component for a puzzle's clear-condition display. It holds a serialized array of
 * MissionTarget slots that Initialize fills from clear data, and callers then reach each slot by
 * target id and sub index. Value changes are forwarded to the matching target. SubValue also
 * launches a fly animation and counts it until EndAnimation is called. Completion checks skip
 * inactive targets, and Copy mirrors another board's targets slot by slot so that a clone shows
 * the same state.
 */
using UnityEngine;

public abstract class MissionBoard : MonoBehaviour {
	[SerializeField]
	protected MissionTarget[] m_Targets;

	/// <summary>
	/// Number of fly animations started by SubValue that have not yet been balanced by
	/// EndAnimation.
	/// </summary>
	protected int m_CreateMissionAnimatorNum;
	public  int CreateMissionAnimatorNum { get{ return m_CreateMissionAnimatorNum; } }


	//--------------------------------------------------
	// Initialize
	//--------------------------------------------------
	void Awake() {
		// The component is disabled on wake, so per-frame callbacks do not run and the board
		// changes only through calls.
		enabled = false;
	}

	public virtual void Initialize( ClearTargetData[] clearDatas ) {
		if ( clearDatas == null ) {
			return;
		}

		if ( m_Targets == null ) {
			return;
		}

		int countMax = m_Targets.Length;

		int targetCount = 0;
		// Entries with a zero target count are skipped, and the entries that remain fill the next
		// free slot, so filled slots are packed from index 0. Entries beyond the slot count are
		// dropped.
		for ( int i=0; i<clearDatas.Length; i++ ) {
			if ( targetCount >= countMax ) {
				break;
			}

			ClearTargetData d = clearDatas[i];
			if ( d.targetNum == 0 ) {
				// 0個なら描画しない
				continue;
			}

			if ( m_Targets[targetCount] == null ) {
				continue;
			}

			m_Targets[targetCount].Init( d );
			targetCount++;
		}

		// Slots left unfilled are deactivated, which also marks them inactive so that the checks
		// ignore them.
		for ( int i=targetCount; i < m_Targets.Length; i++ ) {
			if ( m_Targets[i] == null ) {
				continue;
			}

			m_Targets[i].SetEnable( false );
		}
	}

	public virtual void ParentFit( RectTransform parent ) {
		if ( parent == null ) {
			return;
		}

		Vector2 parentSize = parent.sizeDelta;
		Vector2 thisSize = ( gameObject.transform as RectTransform ).sizeDelta;
		// The scale is the smaller of the width and height ratios, so the board fits inside the
		// parent and keeps its aspect. A 400x200 parent and a 200x200 board give ratios of 2 and
		// 1, so the scale is 1.
		float scale = parentSize.x / thisSize.x;
		
		if ( scale > ( parentSize.y / thisSize.y ) ) {
			scale = ( parentSize.y / thisSize.y );
		}

		gameObject.transform.localScale = new Vector3( scale, scale, scale );
	}

	/// <summary>
	/// order defaults to -1, and each target receives it unchanged, so a call without an order
	/// changes only the sorting canvas.
	/// </summary>
	public virtual void ChangeLayer( CanvasOrderList.CanvasKind canvasKind, int order = -1 ) {
		if ( m_Targets == null ) {
			return;
		}

		for ( int i=0, countMax=m_Targets.Length; i<countMax; i++ ) {
			if ( m_Targets[i] == null ) {
				continue;
			}
			m_Targets[i].ChangeLayer( canvasKind, order );
		}
	}

	public virtual void Copy( MissionBoard srcBoard ) {
		Log.i( " @@ MissionBoard Copy(" + srcBoard + ")" );
		if ( srcBoard == null ) {
			return;
		}

		// Slots are matched by array index, not by target id, so both boards need the same slot
		// layout.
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


	//--------------------------------------------------
	// Methods
	//--------------------------------------------------
	/// <summary>
	/// targetId がゼロ以上なら指定したターゲットの数値に対する演算。
	/// targetId がマイナスなら全ターゲットを判定する
	/// </summary>
	public bool IsCheck(int targetId, int targetSubIndex) {
		// A missing or inactive target counts as satisfied, so asking about a target the board
		// does not show never blocks clearing.
		if ( 0 > targetId ) {
			return IsCheckAll();
		}

		MissionTarget target = GetMissionTarget( targetId, targetSubIndex );
		if ( target == null ) {
			return true;
		}

		// 無効なら無視
		if ( !target.IsActive ) {
			return true;
		}

		return target.IsCheck();
	}

	/// <summary>
	/// 全ミッションターゲットを判定するユーティリティメソッド。
	/// </summary>
	/// <returns>全ターゲット数値が 0 以下になってたら true</returns>
	public bool IsCheckAll() {
		if ( m_Targets == null ) {
			return true;
		}

		// Returns true when no active target is unsatisfied, which includes the case where every
		// target is inactive.
		for ( int i=0, countMax=m_Targets.Length; i<countMax; i++ ) {
			// 無効なら無視
			if ( !m_Targets[i].IsActive ) {
				continue;
			}
			if ( !m_Targets[i].IsCheck() ) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// 配列順でミッションターゲットを取得します.
	/// </summary>
	public MissionTarget GetMissionTargetByIndex(int index) {
		if ( m_Targets == null ) {
			return null;
		}
		if ( index < 0 ) {
			return null;
		}
		if ( m_Targets.Length <= index ) {
			return null;
		}
		return m_Targets[index];
	}

	public MissionTarget GetMissionTarget(int targetId, int targetSubIndex) {
		if ( m_Targets == null ) {
			return null;
		}
		for ( int i=0, countMax=m_Targets.Length; i<countMax; i++ ) {
			// Returns the first slot whose id and sub index both match. Later slots with the same
			// pair are never reached.
			if ( m_Targets[i].EqualsTarget( targetId, targetSubIndex ) ) {
				return m_Targets[i];
			}
		}
		return null;
	}

	public void AddValue(int targetId, int targetSubIndex, int value) {
		MissionTarget target = GetMissionTarget( targetId, targetSubIndex );
		if ( target == null ) {
			return;
		}
		target.AddValue( value );
	}

	public void SubValue(int boardIndex, int targetId, int targetSubIndex, int value) {
		MissionTarget target = GetMissionTarget( targetId, targetSubIndex );
		if ( target == null ) {
			return;
		}

		// The fly animation starts from the board cell position before the target's value drops.
		// The target queues the amount so its display can catch up later.
		MissionBoardFlyAnimator.CreateAndPlay(PuzzlePointData.GetBoardPosition(boardIndex), this, target, 1.0f);
		++m_CreateMissionAnimatorNum;

		target.SubValue( value );
	}

	public void SetValue(int targetId, int targetSubIndex, int value) {
		MissionTarget target = GetMissionTarget( targetId, targetSubIndex );
		if ( target == null ) {
			return;
		}
		target.SetCurrentValue( value );
	}

	public int GetValue(int targetId, int targetSubIndex) {
		MissionTarget target = GetMissionTarget( targetId, targetSubIndex );
		if ( target == null ) {
			// -1 signals that no target matches. MissionView returns 0 instead when no board is
			// loaded.
			return -1;
		}
		return target.GetValue();
	}

	public void EndAnimation() {
		// Matching decrement for the counter raised in SubValue.
		--m_CreateMissionAnimatorNum;
	}
	public Transform GetTransform(int targetId, int targetSubIndex) {
		MissionTarget target = GetMissionTarget( targetId, targetSubIndex );
		if ( target == null ) {
			return null;
		}

		return target.transform;
	}

	/// <summary>
	/// <para>すべてを強制的にクリア状態にする.</para>
	/// </summary>
	public void ForcedClearAll() {
		if ( m_Targets == null ) {
			return;
		}

		for ( int i=0, countMax=m_Targets.Length; i<countMax; i++ ) {
			// 無効なら無視
			if ( !m_Targets[i].IsActive ) {
				continue;
			}
			// Only active targets are forced to zero, and disabled slots keep their values.
			m_Targets[i].ForcedClear();
		}
	}
}
