/*
 * Like ClearEventAnimation but with a fixed grade: Play sets the Animator's "grade" integer to 2
 * before base playback, and Stop resets it to 0. The Animator is turned off at zero or negative
 * speed.
 */
using UnityEngine;

public class TutorialEventAnimation : MecanimAnimation
{
	protected override void SetAnimatorSpeed(float speed)
	{
		if (m_Animator != null)
		{
			m_Animator.enabled = speed > 0.0f;
		}
		base.SetAnimatorSpeed(speed);
	}

	public override void Play(float totalTime, float playSpeed = 1f, int loopCount = -1/* 再生しない*/, float delayTime = 0f)
	{
		if (m_Animator != null)
		{
			m_Animator.SetInteger("grade", 2);
		}

		base.Play(totalTime, playSpeed, loopCount, delayTime);
	}

	public override void Stop()
	{
		if (m_Animator != null)
		{
			m_Animator.SetInteger("grade", 0);
		}

		base.Stop();
	}
}
