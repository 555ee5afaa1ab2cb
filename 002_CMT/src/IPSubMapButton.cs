/*
 * A tab-like button whose background and label sprites switch between selected and unselected
 * looks.
 */
using UnityEngine;
using UnityEngine.UI;

public class IPSubMapButton : MonoBehaviour {
	[SerializeField]
	private Button m_Button;
	public Button Btn { get { return m_Button; } }

	[SerializeField]
	private Image m_BackImage;

	[SerializeField]
	private Image m_TextImage;

	[SerializeField]
	private Sprite m_SelectedText;

	[SerializeField]
	private Sprite m_NoSelectedText;

	/// <summary>
	/// The background is always replaced with the given sprite, while the label picks one of two
	/// serialized sprites by flag.
	/// </summary>
	public void Selected(bool flag, Sprite backSprite)
	{
		if (m_BackImage != null)
		{
			m_BackImage.sprite = backSprite;
		}
		
		if (m_TextImage != null)
		{
			if (flag)
			{
				m_TextImage.sprite = m_SelectedText;
			}
			else
			{
				m_TextImage.sprite = m_NoSelectedText;
			}
		}
	}
}
