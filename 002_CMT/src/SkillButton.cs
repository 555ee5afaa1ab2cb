/*
 * Shows or stops the skill-ready animation on request, and on use clears the shared skill gauge
 * only when it is full.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillButton : MonoBehaviour {

	[SerializeField]
	private SkillReadyAnimator m_ReadyAnimator;

	public void ReadyEffectView(bool flag)
	{
		if (this.m_ReadyAnimator != null)
		{
			if (flag)
			{
				this.m_ReadyAnimator.Play(1f, 1f, -1, 0f);
			}
			else
			{
				this.m_ReadyAnimator.Stop();
			}
		}
	}

	public void OnUsedSkill()
	{
		if (!SkillGauge.IsSkillFull)
		{
			return;
		}
		SkillGauge.ClearGaugeValue();
	}

}
