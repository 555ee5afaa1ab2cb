/*
 * Fills a dropdown with IP names from master data once the API layer is prepared. A parallel array
 * of IP ids is kept so that a chosen index scrolls the card area to that IP.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary> カードの検索用 </summary>
public class CardListShortCut : MonoBehaviour
{
	[SerializeField]
	private Dropdown m_Dropdown;

	private int[] m_IpIdList;

	// Use this for initialization
	IEnumerator Start()
	{
		//ドロップリスト設定
		while (!ApiConnectManager.IsPrepared)
		{
			// Waits one frame at a time until the API connection reports it is prepared; the
			// master data list is read only after that.
			yield return null;
		}
		m_IpIdList = null;

		if (m_Dropdown != null)
		{
			List<CardIpMasterData> cardIp = CardIpMasterData.CardIpMasterDataList;
			if (cardIp != null && cardIp.Count > 0)
			{
				//クリア
				m_Dropdown.ClearOptions();

				if (m_Dropdown.options == null)
					m_Dropdown.options = new List<Dropdown.OptionData>();
				m_IpIdList = new int[cardIp.Count];
				for (int i = 0, max = cardIp.Count; i < max; i++)
				{
					m_Dropdown.options.Add(new Dropdown.OptionData(cardIp[i].IPName));
					m_IpIdList[i] = cardIp[i].IPId;
				}
				m_Dropdown.captionText.text = m_Dropdown.options[0].text;
			}
		}
	}

	public void OnValueChanged(int listIndex)
	{
		Log.i(" CardListShortCut:OnValueChanged() = " + listIndex);
		var areaController = CardAreaController.GetInstance();
		// The index comes straight from the dropdown and matches the order in which Start added
		// the options.
		areaController.ScrollToIpPosition(m_IpIdList[listIndex]);
	}
}
