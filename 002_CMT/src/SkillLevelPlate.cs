/*
 * Shows a card's skill level as a plate whose background sprite is chosen by rarity, with the
 * number in both a NumberViewer and a Text; the whole plate is hidden when the level is zero or
 * less.
 */
using UnityEngine;
using UnityEngine.UI;

//----------------------------------------------------------------------
// @brief カードスキルレベルプレートViewer.
//----------------------------------------------------------------------
public class SkillLevelPlate : MonoBehaviour
{
	[SerializeField]
	private Image m_CardLevelBaseImage;	// 絵柄カードレベル.
	[SerializeField]
	private NumberViewer m_CardLevel;	// ナンバービュアー.
	[SerializeField]
	private Text m_CardLevelText;		// 文字カードレベル.

	[SerializeField,Header("絵柄カードレベル画像")]
	Sprite[] m_CardLevelBaseSprites = new Sprite[2];	// 絵柄カードレベル画像.

	/// <summary>
	/// 絵柄カードレベル画像取得.
	/// </summary>
	/// <returns>絵柄カードレベル画像.</returns>
	private Sprite GetPlateSprite(int index)
	{
		// An out-of-range rarity gives a null sprite and does not throw.
		if (index < 0 || index >= m_CardLevelBaseSprites.Length)
		{
			return null;
		}

		return m_CardLevelBaseSprites[index];
	}

	/// <summary>
	/// レアリティ設定.
	/// </summary>
	/// <param name="rarity">レアリティ.</param>
	public void SetRarity(int rarity)
	{
		if (m_CardLevelBaseImage != null)
		{
			m_CardLevelBaseImage.sprite = GetPlateSprite(rarity);
		}
	}

	public void SetSkillLevel(int level)
	{
		// Hiding deactivates this GameObject, and a later call with a positive level shows it
		// again.
		gameObject.SetActive(level > 0);
		if (m_CardLevel != null)
		{
			m_CardLevel.SetValue(level, false, false);
		}

		if (m_CardLevelText != null)
		{
			m_CardLevelText.text = level.ToString();
		}
	}
}
