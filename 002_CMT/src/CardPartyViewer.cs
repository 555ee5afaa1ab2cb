/*
 * Holds the five party slot viewers. Init copies the first five ids into them, and SetPartyCard
 * updates one slot, ignoring orders outside 0 to 4.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// パーティーの五人を管理してくれる
/// </summary>
public class CardPartyViewer : MonoBehaviour
{
	[SerializeField]
	private PartyCardSelectViewer[] m_CardList;
	
	public void Init( List<int> cardList)
	{ 
		// Both cardList and m_CardList must hold at least five entries.
		for( int i=0; i<5; i++ )
		{
			m_CardList[i].SetCardId(cardList[i]);
		}
	}

	/// <summary>
	/// パーティカードセット
	/// </summary>
	public void SetPartyCard( int order, int cardId )
	{
		if (order < 0 || order >= 5)
		{
			return;
		}
		
		this.m_CardList[order].SetCardId(cardId);
	}
}
