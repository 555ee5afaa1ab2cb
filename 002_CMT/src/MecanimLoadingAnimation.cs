/*
 * Drives a loading indicator through a MecanimAnimation component and shows or hides it by
 * activating that component's GameObject. m_IsPlaying guards Play and Stop, so repeated calls in
 * the same state do nothing. The flag updates even when no animation is assigned.
 */
using UnityEngine;


/// <summary>
/// MECANIMローディングアニメーション
/// </summary>
public class MecanimLoadingAnimation : LoadingAnimationBase {

	//***********************************************
	// public

	[SerializeField]
	private MecanimAnimation m_Animation;

	//***********************************************
	// private

    /// <summary>
    /// 再生中
    /// </summary>
    private bool m_IsPlaying;

	//***********************************************
	// unity

	protected override void Awake()
	{
		base.Awake();
        // The component starts disabled, so Unity skips its per-frame callbacks until it is
        // enabled.
        enabled = false;

        Init();
	}

	protected override void UpdateVisibleObject(bool visible)
	{
        if (m_Animation != null) m_Animation.gameObject.SetActive(visible);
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

		if(m_Animation != null)
		{
			m_Animation.Play(0, -1f, -1, 0f, 0f);
		}

		m_IsPlaying = true;
	}

    /// <summary>
    /// ローディングアニメーション停止処理
    /// </summary>
    protected override void Stop()
    {
		if (!m_IsPlaying) return;

		if (m_Animation != null)
		{
			m_Animation.Stop();
		}

		m_IsPlaying = false;
    }

	public override void UpdateGauge(float rate)
	{
        
	}
}
