/*
 * Plays the gauge-full effect for a fixed time, restarting its Animator from the beginning on each
 * Play. IsEnableCreatePiece opens once playback passes m_CreatePieceRate, so skill pieces appear
 * partway through the effect.
 */
using UnityEngine;

/// <summary>
/// スキルゲージ満タンの演出。演出の途中(m_CreatePieceRate)からスキル駒を作ってよい。
/// </summary>
public class SkillGaugeMaxAnimator : AppAnimationBase
{
	[SerializeField]
	private float m_AnimationTime = 1.0f;
	[SerializeField, Range(0f, 1f)]
	private float m_CreatePieceRate = 0.5f;	// スキル駒を作り始めてよい再生率
	[SerializeField]
	private Animator m_Animator = null;

	/// <summary>
	/// 演出が進んでスキル駒を作ってよい(再生していなければ true)
	/// </summary>
	public bool IsEnableCreatePiece
	{
		// Also true when nothing is playing, so a stopped or never-started effect does not block
		// creation. With the defaults (0.5, 1 s) it opens after half a second.
		get { return !IsPlaying || PlayRate >= m_CreatePieceRate; }
	}

	public void Play()
	{
		gameObject.SetActive(true);
		if (m_Animator != null)
		{
			m_Animator.enabled = true;
			m_Animator.speed = 1f;
			m_Animator.Play(0, 0, 0f);
		}
		Play(m_AnimationTime, 1f, 1, 0f);
	}

	public override void Stop()
	{
		base.Stop();
		if (m_Animator != null)
		{
			m_Animator.enabled = false;
		}
	}

	/// <summary>
	/// Nothing happens per frame here. The Animator drives the visuals and the base class only
	/// supplies timing.
	/// </summary>
	protected override void UpdateAnimation(float deltaTime, float playRate)
	{
	}
}
