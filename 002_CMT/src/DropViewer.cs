/*
 * Shows the drop count of the active drop event, either the player's own points or the friend
 * group total, chosen by m_Mode. Update polls the count every frame and redraws only when it
 * changes. The add effect is driven in order. InitAddEffect creates a timer and shows the count
 * minus the amount to add. PlayAddEffect runs that timer for 0.5 seconds while OnAddEffectUpdate
 * counts the display back up. OnAddEffectEnd drops the timer, which resumes polling, and runs the
 * caller's callback once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DropViewer : MonoBehaviour
{
    //──────────────────────────────────
    // Enum
    //──────────────────────────────────
    public enum ViewMode
    {
        FriendTotal = 0,    // フレンドの累計
        Self = 1,           // 自分
    }

    //──────────────────────────────────
    // Field
    //──────────────────────────────────

    [SerializeField]
    NumberViewerBase m_NumberViewer;

    [SerializeField]
    Text m_NumberText;

    [SerializeField]
    ViewMode m_Mode = ViewMode.Self;

    /// <summary>
    /// -1 means nothing has been drawn yet, and Start checks for this.
    /// </summary>
    int m_ViewValue = -1;

    int m_EffectAddValue;
    SimpleTimer m_AddEffectTimer;
    /// <summary>
    /// Set by PlayAddEffect. OnAddEffectEnd invokes it once and then clears it.
    /// </summary>
    Action OnEndPlayAddEffect;

    //──────────────────────────────────
    // Static
    //──────────────────────────────────

    // ドロップ数取得
    public static int GetDropNum(ViewMode mode)
    {
        // イベント情報取得
        EventInfo eventInfo = SingletonBase<EventInfoManager>.GetInstance().GetActiveEventInfo(EventInfo.Type.Drop);
        // With no active drop event, or no point record for it, the count is 0.
        if (eventInfo == null)
            return 0;

        // ドロップ情報取得
        EventPointInfo dropInfo = SingletonBase<EventInfoManager>.GetInstance().GetEventPoint(eventInfo.id);
        if (dropInfo == null)
            return 0;

        // モードに応じたポイントを返す
        if (mode == ViewMode.Self)
        {
			// Self returns event_point, and every other mode (FriendTotal) returns group_point.
			return dropInfo.event_point;
        }
        else
        {
			return dropInfo.group_point;
        }
    }

    //──────────────────────────────────
    // Accessor
    //──────────────────────────────────

    public int CurrentViewNum
    {
        get { return m_ViewValue; }
    }

    //──────────────────────────────────
    // Mono
    //──────────────────────────────────

    void Start()
    {
        // Draws only if nothing is shown yet, so a value already set by InitAddEffect or SetMode
        // before Start is kept.
        if (m_ViewValue < 0)
        {
            UpdateViewer(GetDropNum(m_Mode));
        }
    }

    void OnDestroy()
    {
        // Cleared first so that destroying the object stops the timer without invoking the
        // caller's callback.
        OnEndPlayAddEffect = null;
        OnAddEffectEnd();
    }

    void Update()
    {
        // エフェクト表示中は更新しない
        if (m_AddEffectTimer != null)
            return;

        // While no effect timer exists, the count is re-read every frame, and the viewer is
        // redrawn only when the value differs from the one shown.
        int value = GetDropNum(m_Mode);

        if (value == m_ViewValue)
            return;

        UpdateViewer(value);
    }

    protected virtual void UpdateViewer(int value)
    {
        m_ViewValue = value;

        if(m_NumberViewer != null)
            m_NumberViewer.SetValue(value, false, true);

        // "{0:N0}" adds group separators for the current culture, for example 12345 becomes
        // "12,345".
        if (m_NumberText != null)
            m_NumberText.text = string.Format("{0:N0}", value);
    }

    //──────────────────────────────────
    // Function
    //──────────────────────────────────

    public void SetMode(ViewMode mode)
    {
        m_Mode = mode;

        // エフェクト表示中は更新しない
        if (m_AddEffectTimer != null)
            return;

        int value = GetDropNum(m_Mode);
        UpdateViewer(value);
    }

    public void InitAddEffect(int addValue)
    {
        m_EffectAddValue = addValue;

        // The timer is created only once, even if InitAddEffect is called again. Its existence is
        // what pauses Update and SetMode.
        if (m_AddEffectTimer == null)
        {
            m_AddEffectTimer = new SimpleTimer();
            m_AddEffectTimer.OnUpdateEvent = OnAddEffectUpdate;
            m_AddEffectTimer.OnStopEvent = OnAddEffectEnd;
        }

        // Shows the count before the increase. For example, with 120 drops and addValue 20 the
        // viewer shows 100.
        UpdateViewer(GetDropNum(m_Mode) - m_EffectAddValue);
    }

    public void PlayAddEffect(Action callback)
    {
        OnEndPlayAddEffect = callback;

        // タイマーが入っていないかアップする値が無い場合はこのまま終了する
        if (m_AddEffectTimer == null || m_EffectAddValue <= 0)
        {
            OnAddEffectEnd();
            return;
        }

        // The 0.5 second length must match the divisor in OnAddEffectUpdate.
        m_AddEffectTimer.Play(0.5f);
    }

    public void OnAddEffectUpdate(SimpleTimer timer)
    {
        if (timer == null)
            return;

        // rate is RemainingSeconds divided by 0.5. With 120 drops, an add of 20 and 0.25 seconds
        // remaining, rate is 0.5, so the viewer shows 120 - 10 = 110.
        float rate = timer.RemainingSeconds / 0.5f;

        UpdateViewer((int)(GetDropNum(m_Mode) - (m_EffectAddValue * rate)));
    }

    private void OnAddEffectEnd()
    {
        if (m_AddEffectTimer != null && m_AddEffectTimer.IsPlaying)
        {
            // The handlers are detached before Stop, so stopping the timer cannot call back into
            // this method.
            m_AddEffectTimer.OnUpdateEvent = null;
            m_AddEffectTimer.OnStopEvent = null;
            m_AddEffectTimer.Stop();
        }
        // A null timer lets Update and SetMode read the live count again.
        m_AddEffectTimer = null;

        m_EffectAddValue = 0;

        if (OnEndPlayAddEffect != null)
            OnEndPlayAddEffect();

        // Cleared after the call, so the callback runs at most once per PlayAddEffect.
        OnEndPlayAddEffect = null;
    }
}
