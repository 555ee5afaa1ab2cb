/*
 * Draws the gauge as a single icon with a count text; the recover rate kept by the base is not
 * drawn here.
 */
using UnityEngine;
using UnityEngine.UI;

//----------------------------------------------------------------------
// @brief カードスキル回復ゲージ.
//----------------------------------------------------------------------
public class CardSkillRecoverOneGauge : CardSkillRecoverGaugeBase
{
	// @brief 表示非表示.
	public override void SetVisible(bool flag)
	{
		if (m_IconImage != null) { m_IconImage.enabled = flag; }
		if (m_CountText != null) { m_CountText.enabled = flag; }
	}

	// @brief ゲージ表示更新.
	protected override void UpdateGaugeView()
	{
		if (m_CountText != null)
		{
			// Shows the current count after SetValue clamps it to the maximum.
			m_CountText.text = m_Value.ToString();
		}
	}

	// @brief 絵柄表示更新.
	protected override void UpdateIconImage()
	{
		// Until SetRarity supplies a sprite, the icon keeps whatever sprite it has.
		if (m_RarityIconSprite == null) { return; }
		if (m_IconImage != null)
		{
			m_IconImage.sprite = m_RarityIconSprite;
		}
	}

	[SerializeField]
	private Image m_IconImage = null;	// アイコン絵柄.
	[SerializeField]
	private Text m_CountText = null;	// カウント表示.
}
