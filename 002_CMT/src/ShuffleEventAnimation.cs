/*
 * Turns the Animator off at zero or negative speed. OnShuffleStart plays the shuffle sound effect
 * whenever it is called.
 */
using UnityEngine;

public class ShuffleEventAnimation : MecanimAnimation
{
    protected override void SetAnimatorSpeed(float speed)
    {
        if (m_Animator != null)
        {
            m_Animator.enabled = speed > 0.0f;
        }
        base.SetAnimatorSpeed(speed);
    }

	public void OnShuffleStart()
	{
		SoundManager.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_Shuffle);
	}
}
