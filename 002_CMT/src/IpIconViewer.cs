/*
 * Sets an Image to the sprite for an IP id, with m_IpIcons indexed directly by id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class IpIconViewer : MonoBehaviour
{
	public static readonly int ICON_ALL = 0;

	[SerializeField]
	private List<Sprite> m_IpIcons;
	[SerializeField]
	private Image m_IconImage;

	public void SetIpIcon( int ipId )
	{
		if( ipId < 0 )
		{
			return;
		}

		if( ipId == ICON_ALL )
		{
			m_IconImage.sprite = m_IpIcons[ICON_ALL];
			return;
		}

		var data = CardIpMasterData.GetIpData( ipId );
		// Ids other than 0 change the sprite only if master data has them and the list reaches
		// that index; otherwise the old sprite stays.
		if( CardIpMasterData.IsExist(ipId) && ipId < m_IpIcons.Count )
		{
			m_IconImage.sprite = m_IpIcons[ipId];
		}
	}
}
