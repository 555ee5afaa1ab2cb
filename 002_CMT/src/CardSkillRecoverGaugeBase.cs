/*
 * Base for skill recovery gauges. It stores the maximum, the current value and the recovery
 * fraction, clamps values above the maximum, and picks the icon sprite by rarity; subclasses draw
 * the gauge and the icons.
 */
using UnityEngine;
using UnityEngine.UI;

//----------------------------------------------------------------------
// @brief カードスキル回復ゲージ.
//----------------------------------------------------------------------
public abstract class CardSkillRecoverGaugeBase : MonoBehaviour
{
	// @brief 表示非表示.
	public abstract void SetVisible(bool flag);

	// @brief スキル回復ゲージ設定.
	public void SetMax(int value){ m_MaxValue = value; }

	// @brief レアリティ設定.
	public void SetRarity(CardDataDefine.Rarity rarity)
	{
		// Special rarity takes the second sprite, and every other rarity takes the first.
		m_RarityIconSprite = (rarity == CardDataDefine.Rarity.Special ) ? m_RarityIconSpriteTable[ 1 ] : m_RarityIconSpriteTable[ 0 ];
		UpdateIconImage();
	}

	// @brief スキル回復ゲージ設定.
	public void SetValue(int value, float recoverRate)
	{
		// Unchanged input skips the redraw; m_Value starts at -1, so a first call with a
		// non-negative value always redraws.
		if (m_Value == value && m_RecoverRate == recoverRate)
		{
			return;
		}
		// A value above the maximum is clamped and shown as fully recovered.
		if (value > m_MaxValue)
		{
			value = m_MaxValue;
			recoverRate = 1.0f;
		}
		m_Value = value;
		m_RecoverRate = recoverRate;

		UpdateGaugeView();
	}

    // @brief ゲージ表示更新.
	protected abstract void UpdateGaugeView();

	// @brief 絵柄表示更新.
	protected abstract void UpdateIconImage();

	protected int m_Value = -1;		// 現在値
	protected int m_MaxValue;	// 最大値
	protected float m_RecoverRate = 0.0f;	// 回復中割合

	[SerializeField]
	private Sprite[] m_RarityIconSpriteTable = new Sprite[2];	// レアリティ別絵柄設定.
	protected Sprite m_RarityIconSprite = null;	// 使用レアリティ.
}
