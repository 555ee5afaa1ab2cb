/*
 * Sets the IP icon for the given id and a label, which is the all-characters text for ICON_ALL,
 * the master-data IP name for a known id, and unchanged text for an unknown id.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// キャラクター抽出切替ボタン
/// </summary>
public class CardFilteringButton : MonoBehaviour
{
	[SerializeField]private IpIconViewer	m_IconViewer;
	[SerializeField]private	Text			m_Text;
	
	public void SetIp( int ipId )
	{
		if (this.m_IconViewer != null) this.m_IconViewer.SetIpIcon(ipId);
		
		if (ipId == IpIconViewer.ICON_ALL)
		{
			m_Text.text="全キャラクター";
		}
		else if (CardIpMasterData.IsExist(ipId))
		{
			CardIpMasterData cip	= CardIpMasterData.GetIpData(ipId);
			m_Text.text				= cip.IPName;
		}
	}
}
