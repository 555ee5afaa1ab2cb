/*
 * Draws the gauge as a row of icons, one per charge, with the charge being recovered shown partly
 * lit.
 */
using UnityEngine;
using UnityEngine.UI;

//----------------------------------------------------------------------
// @brief カードスキル回復ゲージ.
//----------------------------------------------------------------------
public class CardSkillRecoverIconGauge : CardSkillRecoverGaugeBase
{
	// @brief 表示非表示.
	public override void SetVisible(bool flag)
	{
		for (int i = 0, max = m_IconImage.Length; i < max; ++i)
		{
			if (m_IconImage[i] != null)
			{
				// Only the first m_MaxValue icons can be shown, so a maximum of 3 with six images
				// shows slots 0 to 2.
				m_IconImage[i].enabled = flag && m_MaxValue > i;
			}
		}
	}

	// @brief ゲージ表示更新.
	protected override void UpdateGaugeView()
	{
		for (int i = 0, max = m_IconImage.Length; i < max; ++i)
		{
			if (m_IconImage[i] != null)
			{
				// With value 2 and rate 0.3, slots 0 and 1 are full white, slot 2 is grey at 0.8,
				// and the later slots get alpha 0.
				float colorRate = (i < m_Value) ? 1.0f : 0.5f;
				if(i == m_Value)
				{
					colorRate = 0.5f + m_RecoverRate;
				}
				float alpha = (i <= m_Value) ? 1.0f : 0.0f;
				m_IconImage[i].color = new Color(colorRate, colorRate, colorRate, alpha);
			}
		}
	}

	// @brief 絵柄表示更新.
	protected override void UpdateIconImage()
	{
		if (m_RarityIconSprite == null) { return; }
		for (int i = 0, max = m_IconImage.Length; i < max; ++i)
		{
			if (m_IconImage[i] != null)
			{
				m_IconImage[i].sprite = m_RarityIconSprite;
			}
		}
	}

	[SerializeField]
	private Image[] m_IconImage = new Image[6];		// アイコン絵柄.
}
