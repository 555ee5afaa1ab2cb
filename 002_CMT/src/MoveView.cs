/*
 * Tracks and displays the remaining move count, plus a reserve. The reserve counts toward IsZero
 * but is shown only after ConfirmAdd moves it into the remaining count. Each change redraws two
 * number viewers. Once five or fewer moves remain, an alert animation for that count plays and the
 * puzzle manager rechecks its BGM. A special skill can add moves through an effect prefab, and the
 * value is applied only when the effect's count-up callback fires.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoveView : SingletonMonoBehaviour<MoveView>
{
    [SerializeField]
    NumberViewer m_ViewNumber;

    [SerializeField]
    MecanimAnimation m_AlertAnimation;

    [SerializeField]
    NumberViewer _numAddNumber;
    
    protected int m_TotalMoveCount;
    protected int m_RemainingMoveCount;
    /// <summary>
    /// Moves granted but not yet confirmed. IsZero adds them to the remaining count.
    /// </summary>
    protected int m_ReserveMoveCount;

    protected bool m_IsPlayWarning = false;
    protected bool m_IsLockWarning = false;

    /// <summary>
    /// The numeric values are the indices passed to MecanimAnimation.Play.
    /// </summary>
    enum AlertAnim
    {
        Off     = 0,
        Number5 = 1,
        Number4 = 2,
        Number3 = 3,
        Number2 = 4,
        Number1 = 5,
        Number0 = 6,

    }

    AlertAnim _alertAnim;

    public static bool IsZero
    {
        get
        {
            if (instance == null) return true;

            return (instance.GetWithReserve() <= 0);
        }
    }

	//////////////////////////////////////////////////
	// UT救済.
	//////////////////////////////////////////////////
	[SerializeField]
	private GameObject m_SpSkillEffectSrcPrefab = null;	// 演出減元のプレファブ.
	private SpSkillMoveUpEffect m_SpSkillEffect = null;	// 演出クラス.
	public bool IsSpecialSkillPlaying{ get{ return (m_SpSkillEffect != null); } }

	private int m_SpecialSkillValue = 0;
	public void PlaySpecialSkillEffect(int value) {
		// 0を渡されたら意味のない演出になるのでしない.
		m_SpecialSkillValue = 0;// 一応初期化.
		// A zero or negative value resets the pending value and does nothing else.
		if ( value <= 0 ) {
			return;
		}

		if ( m_SpSkillEffectSrcPrefab == null ) {
			// シーンをいじった見た目から確認などをしやすくする為にここではエラーにしない.
			Add( value );
			return;
		}

		m_SpecialSkillValue = value;

		GameObject obj = Object.Instantiate<GameObject>( m_SpSkillEffectSrcPrefab );

		CanvasOrderList.SetObjectParent( CanvasOrderList.CanvasKind.EffectFrontArea, obj.transform, false );

		m_SpSkillEffect = obj.GetComponent<SpSkillMoveUpEffect>();
		m_SpSkillEffect.SetEffectValue( value );
		// The moves are added only in OnStopSpecialSkillEffect, so IsSpecialSkillPlaying stays
		// true until that callback clears the reference.
		m_SpSkillEffect.SetCountUpCallback( OnStopSpecialSkillEffect );
		m_SpSkillEffect.Play( 1f, 1f, -1, 0f );
	}
	private void OnStopSpecialSkillEffect() {
		// 演出役シーン破棄.
		Add( m_SpecialSkillValue );
		m_SpecialSkillValue = 0;
		m_SpSkillEffect = null;
	}




    protected override void Initialize() {
        // Disabling the component stops per-frame callbacks, so the view is updated only through
        // calls.
        enabled = false;
    }

    protected override void Release() { }

    // セット.
    public void Set(int count)
    {
        m_TotalMoveCount = count;
        m_RemainingMoveCount = count;

		SetRemainingMoveCount(SingletonMonoBehaviour<MoveView>.instance.m_TotalMoveCount);

		m_IsLockWarning = false;
        // The warning threshold is 5 moves, the same limit that Add and Sub use.
        m_IsPlayWarning = (count <= 5) ? true : false;
        this.PlayAlert(m_IsPlayWarning);

        SingletonMonoBehaviour<PuzzleManager>.GetInstance().CheckPlayBgm();
    }

	private void SetRemainingMoveCount(int remainingMoveCount)
	{
		this.m_ViewNumber.SetValue(remainingMoveCount, false, true);
		this._numAddNumber.SetValue(remainingMoveCount, false, true);
	}

    // 取得.
    public int Get()
    {
        return m_RemainingMoveCount;
    }

    // 予約込み取得.
    public int GetWithReserve()
    {
        return m_RemainingMoveCount + m_ReserveMoveCount;
    }

    public int GetReserve()
    {
        return m_ReserveMoveCount;
    }


    // 追加.
    public void Add(int count = 1)
    {
        // Non-positive counts are ignored, so Add never lowers the count.
        if (count <= 0) return;
        m_RemainingMoveCount += count;
        this.SetRemainingMoveCount(m_RemainingMoveCount);
        if (m_RemainingMoveCount > 5)
        {
            if (SingletonMonoBehaviour<PuzzleManager>.IsExist)
            {
                SingletonMonoBehaviour<PuzzleManager>.GetInstance().CheckPlayBgm();
            }
            PlayAlert(false);
        }
        else
        {
            PlayAlert(true);
        }
    }

    public void ReserveAdd(int count = 1)
    {
        m_ReserveMoveCount += count;
    }

    public void ConfirmAdd(int count = 1)
    {
        if (m_ReserveMoveCount <= 0) return;
        // Confirms at most what is reserved. With 2 reserved, ConfirmAdd(3) moves 2.
        if (m_ReserveMoveCount < count) count = m_ReserveMoveCount;

        m_ReserveMoveCount -= count;

        this.Add(count);
    }


    // 減算、0で true.
    public bool Sub(int count = 1)
    {
        // When the count is already zero, this returns true and changes nothing.
        if (m_RemainingMoveCount <= 0) return true;

        bool ret = false;

        if (count <= 0) return ret;

        // The count stops at zero. From 3 moves, Sub(5) subtracts 3 and returns true.
        if (m_RemainingMoveCount - count <= 0)
        {
            count = m_RemainingMoveCount;
            ret = true;
        }

        m_RemainingMoveCount -= count;
		SetRemainingMoveCount(m_RemainingMoveCount);

        if (m_RemainingMoveCount <= 5)
        {
            SingletonMonoBehaviour<PuzzleManager>.GetInstance().CheckPlayBgm();
            PlayAlert(true);
        }

        return ret;
    }
     
    private void PlayAlert(bool isOn)
    {
        // Maps the remaining moves to an alert clip. 5 moves give index 1 (Number5), 2 give 4 and
        // 0 give 6, and any count above 5 is clamped to 1.
        int nextAnimIndex = Mathf.Clamp(5 - this.m_RemainingMoveCount, 0, 5) + 1;
        if (this.m_IsPlayWarning == isOn &&
            this._alertAnim == (AlertAnim)nextAnimIndex)
        {
            // 前回と同じなら何もしない.
            return;
        }

        // The requested state is stored before the lock is applied, so LockAlert can later replay
        // what was requested.
        this.m_IsPlayWarning = isOn;
        isOn = (isOn && !this.m_IsLockWarning);

        if (isOn)
        {
            this.PlayAlertAnimation((AlertAnim)nextAnimIndex);
        }
        else
        {
            this.PlayAlertAnimation(AlertAnim.Off);
        }
    }

    private void PlayAlertAnimation(AlertAnim type)
    {
        this._alertAnim = type;
        this.m_AlertAnimation.Play((int)_alertAnim, -1f, -1, 0f, 0f);
    }

    public void LockAlert(bool flag)
    {
        m_IsLockWarning = flag;
        bool tmp = m_IsPlayWarning;
        // Inverting the stored flag makes PlayAlert see a change, so the alert is always replayed
        // with the new lock state.
        m_IsPlayWarning = !m_IsPlayWarning;
        this.PlayAlert(tmp);
    }
}
