/*
 * Base for boards that slide horizontally between their resting position and a point off the
 * screen, driven by a SimpleTimer and an AnimationCurve. PrepareSlide sets the start and end X;
 * Slide then moves the board in or out, and a request in the other direction mid-motion reverses
 * the running timer instead of restarting it. OnSlideEnd snaps to the final position and destroys
 * the object when SlideOutAndSelfDestroy asked for that. The virtual methods are empty hooks for
 * subclasses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ミニゲーム獲得アイテム一覧担当クラスの基底
/// </summary>
public class DropCompBoard : MonoBehaviour
{
    #region SerializeField
    //---------------------------------------------------------------
    // スライド関連
    //---------------------------------------------------------------
    [SerializeField]
    protected RectTransform m_Transform = null;

	//---------------------------------------------------------------
	private SimpleTimer m_SlideTimer = null;
	/// <summary>
	/// Start X of a slide in (the off-screen point); m_SlideToX is the resting X.
	/// </summary>
	private float m_SlideFromX = 0.0f;
	private float m_SlideToX = 0.0f;
	private float m_SlideScreenOutX = 0.0f;
	/// <summary>
	/// True when the board is in or heading in; Slide compares against it to ignore a repeated
	/// request.
	/// </summary>
	private bool m_IsSlideIn = false;
	protected Vector2 m_DefaultPosition = Vector2.zero;
    /// <summary>
    /// Set by SlideOutAndSelfDestroy; OnSlideEnd destroys the GameObject when it sees this and then
    /// clears it.
    /// </summary>
    protected bool m_IsSelfDestroy = false;
	//---------------------------------------------------------------
    [SerializeField]
    private AnimationCurve m_MoveCurve = null;
    #endregion //SerializeField

    protected IEnumerator m_RewardAndRankingConnection = null;

    #region 処理/アクセサ
    /// <summary>
    /// A non-null timer means a slide is running; OnSlideEnd and CancelSlide set it back to null.
    /// </summary>
    public bool IsSlidePlaying { get { return m_SlideTimer != null; } }
    #endregion //処理/アクセサ

    #region unity event
    protected void OnDestroy()
    {
        CancelSlide();
    }
    #endregion //unity event

    #region 処理/仮想関数
    public virtual void SetEnableButton(bool flag)
    {
    }

    public virtual void SetViewMode(DropViewer.ViewMode mode, bool withBoard)
    {
    }
    #endregion //処理/仮想関数

    #region 処理/スライド
    /// <summary>
    /// スライドイン準備。スライド処理を初期化
    /// </summary>
    protected void PrepareSlide()
    {
        // A running slide is cancelled first so its callbacks cannot act on the old from and to
        // values.
        if ( m_SlideTimer != null )
        {
            CancelSlide();
        }

        if ( m_Transform != null )
        {
            // Half the screen width plus half the board width; for a center-anchored board on a
            // 1136 wide screen with a 400 wide board this is (1136 + 400) * 0.5 = 768. Without a
            // transform the previous value is kept.
            m_SlideScreenOutX = ( DisplaySetting.ScreenWidth + m_Transform.sizeDelta.x ) * 0.5f;
        }

        m_SlideFromX = m_SlideScreenOutX;
        m_SlideToX = m_DefaultPosition.x;
        // Because this marks the board as in, Slide(true) does nothing until ScreenOut or a slide
        // out sets the flag false again.
        m_IsSlideIn = true;
    }

    /// <summary>
    /// 画面外に出す
    /// </summary>
    public void ScreenOut()
    {
        if ( m_Transform != null )
        {
            Vector2 v = m_DefaultPosition;
            v.x = m_SlideScreenOutX;
            m_Transform.anchoredPosition = v;
        }

        // Clearing the flag lets a later Slide(true) start from the off-screen point.
        m_IsSlideIn = false;
    }

    /// <summary>
    /// 画面外にスライドアウト
    /// </summary>
    public void SlideOutAndSelfDestroy()
    {
        m_IsSelfDestroy = true;

        // An idle board that is already out goes straight to OnSlideEnd, which snaps it off-screen
        // and destroys it; otherwise the destroy waits for the slide out, and Slide(false)
        // reverses a slide in that is still running.
        if (IsSlidePlaying == false &&
            m_IsSlideIn == false)
        {
            OnSlideEnd();
        }
        else
        {
            Slide(false);
        }
    }

    /// <summary>
    /// スライド開始
    /// </summary>
    public void Slide(bool isIn)
    {
        if (m_IsSlideIn == isIn)
        {
            return;
        }

        if (m_SlideTimer != null)
        {
            // Mid-slide the timer is reversed rather than replaced, so the board turns back from
            // where it is.
            ReverseSlide();
            return;
        }

        m_IsSlideIn = isIn;

        if ( m_Transform != null )
        {
            if (m_IsSlideIn)
            {
                // The board is placed at the start of the motion before the timer begins.
                m_Transform.anchoredPosition = new Vector2(m_SlideFromX, m_DefaultPosition.y);
            }
            else
            {
                m_Transform.anchoredPosition = new Vector2(m_SlideToX, m_DefaultPosition.y);
            }
        }

        m_SlideTimer = new SimpleTimer();
        m_SlideTimer.OnUpdateEvent = OnSlideUpdate;
        m_SlideTimer.OnStopEvent = OnSlideEnd;
        // The duration is the time of the curve's last key, so the curve must be assigned and have
        // at least one key.
        m_SlideTimer.Play( m_MoveCurve.keys[m_MoveCurve.length - 1].time );
    }

    /// <summary>
    /// スライドを逆再生
    /// </summary>
    private void ReverseSlide()
    {
        if (m_SlideTimer == null)
        {
            return;
        }

        // Flipping the flag switches which timer value OnSlideUpdate reads and which end point
        // OnSlideEnd snaps to.
        m_IsSlideIn = !m_IsSlideIn;
        m_SlideTimer.ReverseTime();
    }

    /// <summary>
    /// スライド中
    /// </summary>
    private void OnSlideUpdate(SimpleTimer timer)
    {
        if (timer == null)
        {
            return;
        }

        float time = timer.ElapsedSeconds;
        if (m_IsSlideIn == false)
        {
            // Sliding out samples the curve at the remaining time, so the same curve plays
            // backward from m_SlideToX toward m_SlideFromX.
            time = timer.RemainingSeconds;
        }

        Vector2 pos = m_DefaultPosition;
        // With from 768, to 0 and a curve value of 0.25, X is 768 + (0 - 768) * 0.25 = 576; Y
        // always stays at m_DefaultPosition.y.
        pos.x = m_SlideFromX + ((m_SlideToX - m_SlideFromX) * m_MoveCurve.Evaluate(time));
        m_Transform.anchoredPosition = pos;
    }

    /// <summary>
    /// スライド停止
    /// </summary>
    private void OnSlideEnd()
    {
        m_SlideTimer = null;

        // Snaps to the exact end point so the last curve sample cannot leave the board short of
        // it.
        if ( m_IsSlideIn )
        {
            m_Transform.anchoredPosition = new Vector2(m_SlideToX, m_DefaultPosition.y);
        }
        else
        {
            m_Transform.anchoredPosition = new Vector2(m_SlideFromX, m_DefaultPosition.y);
        }

        if (m_IsSelfDestroy)
        {
            GameObject.Destroy(gameObject);
            m_IsSelfDestroy = false;
        }
    }

    /// <summary>
    /// スライドをキャンセル
    /// </summary>
    private void CancelSlide()
    {
        if ( m_SlideTimer != null )
        {
            m_SlideTimer.OnUpdateEvent = OnSlideUpdate;
            m_SlideTimer.OnStopEvent = OnSlideEnd;
            m_SlideTimer.Stop();
        }
        m_SlideTimer = null;
    }
    #endregion //処理/スライド

    #region コンテスト専用
    /// <summary>
    /// コンテスト結果表示
    /// </summary>
    /// <param name="compList"></param>
    public virtual void InitResultView(List<EventRewardInfo> compList, int addNum)
    {
    }
	// 仮でStandardCompBoard以外では使うことがないため、virtualにしない
    public bool IsConnecting { get { return m_RewardAndRankingConnection != null; } }

    public virtual void UpdateRewardAndRankingInfomation()
    {
    }

    public virtual void UpdateRewardAndRankingInfomationWithoutConnection()
    {
    }
    #endregion //コンテスト専用
}
