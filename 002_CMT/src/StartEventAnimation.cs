/*
 * Turns the Animator off at zero or negative speed, and overrides UpdateAnimation with an empty
 * body so the base class's version never runs. OnReady plays the SE_ReadyGo sound effect.
 */
using UnityEngine;

public class StartEventAnimation : MecanimAnimation
{
    protected override void SetAnimatorSpeed(float speed)
    {
        if (m_Animator != null)
        {
            m_Animator.enabled = speed > 0.0f;
        }
        base.SetAnimatorSpeed(speed);
    }

	/// <summary> 「READY」アニメ用メソッド</summary>
	public void OnReady()
	{
		SoundManager.GetInstance().PlaySE(SoundFileSettingMasterData.SoundFileIds.SE_ReadyGo);
	}

	/// <summary> 「GO」アニメ用メソッド</summary>
	public void OnGo()
	{
	}

    protected override void UpdateAnimation(float deltaTime, float playRate)
    {
    }
}
