/*
 * Blinks a loading text by fading its alpha on a repeating timer, while the text and a background
 * image are shown or hidden together. Play makes the text fully opaque and starts a SimpleTimer of
 * m_AnimationTime seconds. Each timer update recomputes the alpha from the elapsed fraction. When
 * the timer stops, OnStopEvent calls Stop and then Play to begin the next cycle. m_IsPlaying
 * guards both methods, so a repeated Play or Stop does nothing.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// アプリケーション通信中アニメーション
/// </summary>
public class AppConnectingAnimation : LoadingAnimationBase {

    //***********************************************
    // public

    [SerializeField]
    private Image m_BackImage;

    [SerializeField]
    private Text m_LoadingText;

    [SerializeField]
    private float m_AnimationTime = 0.5f;

    [SerializeField]
    private AnimationCurve m_AlphaCurve;

    //***********************************************
    // private

    private SimpleTimer m_Timer = new SimpleTimer();

    /// <summary>
    /// 再生中
    /// </summary>
    private bool m_IsPlaying;

    //***********************************************
    // unity

    protected override void Awake()
    {
        base.Awake();
        // The component starts disabled, so Unity skips its per-frame callbacks until something
        // enables it.
        enabled = false;

        Init();
    }

    protected override void UpdateVisibleObject(bool visible)
    {
        if (m_LoadingText != null) m_LoadingText.enabled = visible;
        if (m_BackImage != null) m_BackImage.enabled = visible;
    }

    //***********************************************
    // private

    private void Init()
    {

    }

    //**************************************************
    // public

    /// <summary>
    /// ローディングアニメーション再生処理
    /// </summary>
    protected override void Play()
    {
        if (m_IsPlaying) return;

        // 点滅アニメーション開始
        SetAlpha(1f);

        m_Timer.OnUpdateEvent = this.OnUpdateEvent;
        m_Timer.OnStopEvent = this.OnStopEvent;
        m_Timer.Play(m_AnimationTime);
        m_IsPlaying = true;
    }

    /// <summary>
    /// ローディングアニメーション停止処理
    /// </summary>
    protected override void Stop()
    {
        if (!m_IsPlaying) return;

        // The callbacks are detached before stopping, so any stop event the timer raises here
        // reaches no handler and the blink cannot restart itself.
        m_Timer.OnUpdateEvent = null;
        m_Timer.OnStopEvent = null;
        m_Timer.Stop();
        m_IsPlaying = false;
    }

    public override void UpdateGauge(float rate)
    {
        
    }

    //**********************************************
    // private 

    private void SetAlpha(float alpha)
    {
        if (m_LoadingText != null)
        {
            Color c = m_LoadingText.color;
            c.a = alpha;
            m_LoadingText.color = c;
        }
    }

    //**********************************************
    // event

    private void OnUpdateEvent(SimpleTimer timer)
    {
        if (m_LoadingText == null && m_BackImage == null) return;
        if (timer == null) return;

        float rate = 1f;
        if (m_AnimationTime > 0)
        {
            // This is the elapsed fraction of the cycle. With 0.5 s total and 0.2 s remaining,
            // rate is 1 - 0.4 = 0.6. Without a curve, the alpha climbs from 0 to 1 over each
            // cycle.
            rate = 1f - (timer.RemainingSeconds / m_AnimationTime);
        }

        if (m_AlphaCurve != null)
        {
            rate = m_AlphaCurve.Evaluate(rate);
        }

        SetAlpha(rate);
    }

    private void OnStopEvent()
    {
        // Stop clears m_IsPlaying first, which lets Play pass its guard and start the timer again.
        Stop();
        Play();
    }
}
