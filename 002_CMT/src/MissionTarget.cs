/*
 * One goal shown on a mission board, identified by a target id and a sub index, that tracks a
 * remaining count. m_CurrentNum is the value used for logic, and it drops immediately in SubValue.
 * Each subtracted amount is also queued, so SetViewValue can later lower the displayed number one
 * step at a time as the animations land. The achieved image follows whatever value is passed to
 * CheckFull, so the display and the logic can differ until the queue drains.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public abstract class MissionTarget : MonoBehaviour {
	private int m_TargetSubIndex;

	[SerializeField]
	protected Image m_Icon;
	[SerializeField]
	protected NumberViewerBase m_Number;

    /// <summary>
    /// ミッション達成時の画像.
    /// </summary>
    [SerializeField]
    protected Image m_FullCheck;

	private int m_TargetId = -1;
	public  int TargetId { get{ return m_TargetId; } }
	public  int TargetSubIndex { get{ return m_TargetSubIndex; } }
	public  bool EqualsTarget(int targetId, int targetSubIndex) {
		if ( TargetId != targetId ) {
			return false;
		}
		if ( TargetSubIndex != targetSubIndex ) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Remaining count. IsCheck treats zero or less as achieved.
	/// </summary>
	private int m_CurrentNum = -1;
	private List<int> m_SubValueList = new List<int>();

	public virtual bool IsCheck() {
		return m_CurrentNum <= 0;
	}

	public bool IsActive { get; protected set; }

	//--------------------------------------------------
	// Initialize
	//--------------------------------------------------
	public virtual void Init( ClearTargetData clearData ) {
		// The base version uses the board bit as the target id and addLife as the sub index, and
		// sets no icon.
		this.Init( (int)clearData.targetData.boardBit, clearData.targetData.addLife, null, clearData.targetNum );
	}

	public void Init( int targetId, int targetSubIndex, Sprite iconImage, int orderValue ) {
		m_TargetId = targetId;
		m_TargetSubIndex = targetSubIndex;
		// IsActive is set to true before the negative-id check. For ids below 0, SetEnable(false)
		// then clears it again.
		IsActive = true;

		if ( m_TargetId < 0 ) {
			SetEnable( false );
			return;
		}

		SetEnable( true );

		if ( m_Icon != null ) {
			m_Icon.enabled = true;
			m_Icon.sprite = iconImage;
		}

		SetCurrentValue( orderValue );
	}

	public virtual void ChangeLayer(CanvasOrderList.CanvasKind canvasKind, int order) {
		if ( m_Number == null ) {
			return;
		}
        // リストソートの影響を受けず最前面にしたい場合は orderの値を -1にする
		m_Number.SetSortingCanvas( canvasKind );
        // A negative order keeps the current sorting order and only switches the canvas.
        if (order >= 0)
        {
            m_Number.SetSortingOrder(order);
        }
    }

	public virtual void Copy( MissionTarget srcTarget ) {
		if ( srcTarget == null ) {
			return;
		}

		// Copies the id, sub index, icon sprite and logical value, then redraws the number. The
		// active state is left to the caller, and MissionBoard.Copy sets it with SetEnable.
		m_TargetId = srcTarget.TargetId;
		m_TargetSubIndex = srcTarget.TargetSubIndex;

		// 画像の同期対応
		if ( m_Icon != null && srcTarget.m_Icon != null ) {
			m_Icon.sprite = srcTarget.m_Icon.sprite;
		}

		m_CurrentNum = srcTarget.m_CurrentNum;
		if ( m_Number != null ) {
			m_Number.SetValue( m_CurrentNum, false, false );
		}
	}

	//--------------------------------------------------
	// Methods
	//--------------------------------------------------
	public void AddValue(int value) {
		// Changes only the logical value. Neither the number display nor the achieved image is
		// updated.
		m_CurrentNum += value;
	}

	/// <summary>
	/// MissionBoard.SubValue から呼ばれるメソッド。
	/// </summary>
	public void SubValue(int value) {
		// 進行として減算
		m_CurrentNum -= value;
		// 表示部分へのキュー
		m_SubValueList.Add( value );

		// The clamp runs after queuing, so the queued amount is always the full value. Starting
		// from 2, SubValue(5) stores 0 but queues 5.
		if ( m_CurrentNum < 0 ) {
			m_CurrentNum = 0;
		}
	}

	public void SetCurrentValue( int value ) {
		// Negative input is stored as 0, and both the display and the achieved image follow the
		// stored value.
		if ( value < 0 ) {
			value = 0;
		}
		m_CurrentNum = value;
		if ( m_Number != null ) {
			m_Number.SetValue( m_CurrentNum, false, false );
		}
		
		CheckFull( m_CurrentNum );
	}

	/// <summary>
	/// Callback(This object sends itself.)
	/// ポイント対応アニメーションの中から呼ばれる。
	/// </summary>
	public void SetViewValue() {
		// 減算された参照を表示へ反映
		int calcViewValue = m_Number.CurrentNum;
		// The oldest queued amount is used first, so the display steps follow the order in which
		// SubValue was called.
		if ( m_SubValueList != null ) {
			calcViewValue -= m_SubValueList[0];
			m_SubValueList.RemoveAt( 0 );
		}
		if ( m_Number != null ) {
			m_Number.SetValue( calcViewValue, false, false );
		}
		CheckFull( calcViewValue );
	}

	/// <summary>
	/// 進行を加味した表示値ではなく、計算用の値を取得.
	/// </summary>
	public int GetValue() {
		return m_CurrentNum;
	}

	protected virtual void CheckFull(int value) {
		// ポイント管理とその表示を同期ができていないと、フルチェック判定にミスがでるので
		// value は明示的に渡しておく
		if ( m_FullCheck != null ) {
			m_FullCheck.enabled = ( value <= 0 );
		}
	}

	/// <summary>
	/// 有効状態を設定.
	/// </summary>
	/// <remarks>
	/// ゲームオブジェクトのアクティブ状態を切り替えることで
	/// 表示状態も合わせて切り替える.<br/>
	/// <para>現状無効にしたらonDisable()を呼ばれるから切り替えたときなにも問題ないけど
	/// 動作上有効状態かそうでないかで分けたいので
	/// ゲームオブジェクトが有効でも無効状態とかになるかもしれないので今はこれで</para>
	/// </remarks>
	public void SetEnable(bool flag) {
		gameObject.SetActive( flag );

		IsActive = flag;
	}

	public virtual void PlayAnimation() {
		if ( m_Icon == null ) {
			return;
		}

        Animator animator = m_Icon.GetComponent<Animator>();
        if ( animator == null ) {
            return;
        }
        // The clip restarts only when it is at time 0 or has reached the end, so a clip that is
        // still playing is not cut short.
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f &&
			animator.GetCurrentAnimatorStateInfo(0).normalizedTime != 0) {
            return;
        }

		animator.enabled = true;
		animator.Play("OrderMissionBoard_TargetAnim", 0, 0f);
	}

	/// <summary>
	/// <para>強制的に達成表示(演出なしで達成状態にする).</para>
	/// </summary>
	public virtual void ForcedClear() {
		// Setting 0 updates the number and shows the achieved image in one step, without going
		// through the queued display path.
		SetCurrentValue( 0 );
	}
}
