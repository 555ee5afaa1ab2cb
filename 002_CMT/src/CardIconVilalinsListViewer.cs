/*
 * Shows a numbered sprite for a card's selection order, taken from m_SetNumbers at that order. An
 * empty card, or an order that is negative or past the end of the list, hides the set icon.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
/// <summary>
/// ヴィラリンス専用
/// </summary>
public class CardIconVilalinsListViewer : CardIconSelectableViewer
{
	[SerializeField]
	private	List<Sprite>	m_SetNumbers;
	
	public override void SetSelectedOrder(int order)
	{
		if (m_CardId <= 0
		    || order < 0
		    || (order >= m_SetNumbers.Count))
		{
			if (m_SetIcon.gameObject.activeSelf)
			{
				m_SetIcon.gameObject.SetActive(false);
			}
			return;
		}
		
		if (!m_SetIcon.gameObject.activeSelf)
		{
			m_SetIcon.gameObject.SetActive(true);
		}
		m_SetIcon.sprite = m_SetNumbers[order];
	}
}
