/*
 * Selection marks for the main-card list. The set icon and the choice mark are always shown or
 * hidden together: both show when a card is present and order is zero or more, and both hide
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// メイン選択専用
/// </summary>
public class CardIconMainListViewer : CardIconSelectableViewer
{
	public override void SetSelectedOrder(int order)
	{
		// An empty slot (id zero or below) hides both marks whatever the order. The activeSelf
		// checks skip SetActive calls that would not change the state.
		if (m_CardId <= 0)
		{
			if (m_SetIcon.gameObject.activeSelf)
			{
				m_SetIcon.gameObject.SetActive(false);
			}
			if (m_ChoiceMark.gameObject.activeSelf)
			{
				m_ChoiceMark.gameObject.SetActive(false);
			}
		}
		else
		{
			if (order >= 0)
			{
				if (!m_SetIcon.gameObject.activeSelf)
				{
					m_SetIcon.gameObject.SetActive(true);
				}
				if (!m_ChoiceMark.gameObject.activeSelf)
				{
					m_ChoiceMark.gameObject.SetActive(true);
				}
			}
			else
			{
				if (m_SetIcon.gameObject.activeSelf)
				{
					m_SetIcon.gameObject.SetActive(false);
				}
				if (m_ChoiceMark.gameObject.activeSelf)
				{
					m_ChoiceMark.gameObject.SetActive(false);
				}
			}
		}
	}
}
