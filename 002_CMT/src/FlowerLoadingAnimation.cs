/*
 * Loops a flower loading animation on an Animator and steps an integer "color" parameter on each
 * cycle. Init parks the Animator frozen at the start of DeletePieceIdle with color 0. Play
 * unfreezes it and picks the next color. Stop freezes and resets it. OnCallbackEnd chains Stop and
 * Play to start the next cycle.
 */
using UnityEngine;


/// <summary>
/// 花ローディングアニメーション
/// </summary>
public class FlowerLoadingAnimation : LoadingAnimationBase {

	//***********************************************
	// public

	[SerializeField]
	private Animator m_Animator;

	//***********************************************
	// private

    /// <summary>
    /// 再生中
    /// </summary>
    private bool m_IsPlaying;

	// 色のインデックス
	private int m_colorIndex;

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
	}

	//***********************************************
	// private

	private void Init()
	{
		if (m_Animator != null)
		{
			m_Animator.SetInteger("color", 0);
			// This restarts layer 0 at normalized time 0 and sets speed 0, so the next Play begins
			// from the first frame.
			m_Animator.Play("DeletePieceIdle", 0, 0);
			m_Animator.speed = 0f;
        }
	}

	//**************************************************
	// public

	/// <summary>
	/// ローディングアニメーション再生処理
	/// </summary>
	protected override void Play()
	{
		if (m_IsPlaying) return;
		m_IsPlaying = true;

		if (m_Animator != null)
		{
			m_Animator.speed = 1f;
			OnColorChange();
        }
	}

	/// <summary>
	/// ローディングアニメーション停止処理
	/// </summary>
	protected override void Stop()
	{
		if (!m_IsPlaying) return;
		m_IsPlaying = false;

		if (m_Animator != null)
		{
			m_Animator.speed = 0f;
			Init();
		}
    }

	/// <summary>
	/// 色変えテクを呼び出す
	/// </summary>
	private void OnColorChange()
	{
		if (m_Animator == null) return;

		// The Animator receives the index plus one, so the parameter cycles 1 to 6 while the index
		// wraps 0 to 5. With index 5 the Animator gets 6 and the index returns to 0. Stop does not
		// reset the index, so colors continue across restarts.
		m_Animator.SetInteger("color", m_colorIndex + 1);
		m_colorIndex = (m_colorIndex + 1) % 6;
	}

	public override void UpdateGauge(float rate)
	{
        
	}

	/// <summary>
	/// アニメ終端コールバック
	/// </summary>
	public void OnCallbackEnd()
	{
		Stop();
		Play();
	}
}
