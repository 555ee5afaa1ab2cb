/*
 * Keeps a water Animator frozen and disabled until SetActive starts it. SetActive then plays the
 * named state once from the beginning, and Update disables the Animator after one full pass.
 */
using UnityEngine;

public class BigObjectLayers : GimicObjectLayers {
	[SerializeField]
	protected Animator m_WaterAnimator;
	[SerializeField]
	protected string m_WaterStateName;

	protected override void Awake()
	{
		base.Awake();
		Initialize();
	}

	public void Initialize()
	{
		if (m_WaterAnimator != null) {
			if (m_WaterAnimator.speed != 0F) {
				m_WaterAnimator.speed = 0F;
				m_WaterAnimator.enabled = false;
			}
		}
	}

	private void Update()
	{
		if (m_WaterAnimator == null) return;
		if (!m_WaterAnimator.enabled) return;

		if (m_WaterAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0F)
		{
			m_WaterAnimator.enabled = false;
		}

	}

	public override void SetActive(int index, bool flag)
	{
		base.SetActive(index, flag);

		if (m_WaterAnimator != null) {
			// A speed of 0 means the water has not played yet. Once speed is set to 1 here, later
			// SetActive calls skip the replay until Initialize sets it back to 0.
			if (m_WaterAnimator.speed == 0F) {
				if (m_WaterAnimator.gameObject.activeSelf) {
					m_WaterAnimator.speed = 1F;
					m_WaterAnimator.enabled = true;
					m_WaterAnimator.Play (m_WaterStateName, 0, 0.0F);
				}
			}
		}
	}
}
