/*
 * Shows the ready-light effect only while it plays. Play turns its renderers on and starts the
 * Animator at the given speed before handing timing to the base class, and Stop does the reverse.
 */
using UnityEngine;

/// <summary>
/// スキルが使える時の光の演出(盤の横・カードの上)。再生中だけ表示してメカニムを動かす。
/// </summary>
public class SkillReadyAnimator : AppAnimationBase
{
	[SerializeField]
	private Animator m_Animator = null;
	[SerializeField]
	private AppRenderer[] m_Renderers = null;

	public override void Play(float totalTime, float playSpeed = 1f, int loopCount = -1, float delayTime = 0f)
	{
		SetVisible(true);
		if (m_Animator != null)
		{
			m_Animator.enabled = true;
			// The Animator speed follows playSpeed so the Mecanim motion stays in step with the
			// base timing.
			m_Animator.speed = playSpeed;
		}
		base.Play(totalTime, playSpeed, loopCount, delayTime);
	}

	public override void Stop()
	{
		base.Stop();
		SetVisible(false);
		if (m_Animator != null)
		{
			m_Animator.enabled = false;
		}
	}

	private void SetVisible(bool visible)
	{
		// A null array or null entries are skipped, so a partly set up prefab still plays.
		if (m_Renderers == null)
		{
			return;
		}
		for (int i = 0; i < m_Renderers.Length; i++)
		{
			if (m_Renderers[i] != null)
			{
				m_Renderers[i].IsRendererEnable = visible;
			}
		}
	}

	protected override void UpdateAnimation(float deltaTime, float playRate)
	{
	}
}
