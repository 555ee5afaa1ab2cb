/*
 * Turns the Animator off at zero or negative speed. PlaySE plays the JGL_Success sound effect
 * whenever it is called.
 */
using UnityEngine;

public class ClearLogoEventAnimation : MecanimAnimation {
	protected override void SetAnimatorSpeed(float speed) {
		if (m_Animator != null) {
			m_Animator.enabled = speed > 0.0f;
		}
		base.SetAnimatorSpeed(speed);
	}

	public void PlaySE()
	{
		SoundManager.GetInstance().PlaySE (SoundFileSettingMasterData.SoundFileIds.JGL_Success);
	}
}
