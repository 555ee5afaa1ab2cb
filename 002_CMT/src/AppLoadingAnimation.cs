/*
 * Blinks a loading text through a repeating SimpleTimer of m_AnimationTime seconds and shows or
 * hides the text, a background image and a particle system together. OnUpdateEvent sets the text
 * alpha from the elapsed part of each cycle. The timer's stop event restarts the cycle by calling
 * Stop and then Play. m_IsPlaying keeps both calls idempotent.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// アプリケーションローディングアニメーション
/// </summary>
public class AppLoadingAnimation : LoadingAnimationBase {

	//***********************************************
	// public

	[SerializeField]
	private Image m_BackImage;

	[SerializeField]
	private Text m_LoadingText;

	[SerializeField]
	private ParticleSystem m_LoadParticle;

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
        enabled = false;

        Init();
	}

	protected override void UpdateVisibleObject(bool visible)
    {
		if (m_LoadingText != null) m_LoadingText.enabled = visible;
		if (m_BackImage != null) m_BackImage.enabled = visible;
        // The particles are toggled by activating their GameObject, while the UI graphics only
        // have their enabled flag changed.
        if (m_LoadParticle != null) m_LoadParticle.gameObject.SetActive(visible);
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

        // Detaching the handlers before Stop means a stop event raised here cannot loop back into
        // OnStopEvent and replay.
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
		// SetAlpha only touches the text, yet the update still runs when just the background image
		// is assigned.
		if (m_LoadingText == null && m_BackImage == null) return;
		if (timer == null) return;

		float rate = 1f;
		if (m_AnimationTime > 0)
		{
			// With 0.5 s total and 0.125 s remaining, rate is 1 - 0.25 = 0.75. If a curve is set,
			// that value is then passed through it.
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
        // Stop resets m_IsPlaying, so the following Play is not blocked by its guard.
        Stop();
        Play();
    }
}
