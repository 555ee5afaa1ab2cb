/*
 * Drives the card scene's bottom bar. Load applies the button layout whose view mode matches,
 * showing and hiding its buttons. The other setters pass an IP id to the filter button and write
 * the order-button caption and the medal count into their Text fields. Each setter returns without
 * effect when its serialized reference is unset.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardBottomAreaViewer : MonoBehaviour
{
	[SerializeField]
	private CardFilteringButton m_FilteringButton = null;
	[SerializeField]
	private Text m_OrderButtonText = null;

	/// <summary>
	/// One serialized entry pairing a view mode with the buttons to show and the buttons to hide
	/// for it; Set skips null arrays and null slots.
	/// </summary>
	[System.Serializable]
	public class ButtonLayout
	{
		public CardSceneLayouter.ViewMode m_ViewMode;
		public ExclusionButton[] m_ShowButtons = null;
		public ExclusionButton[] m_HideButtons = null;
		public void Set()
		{
			if (m_ShowButtons != null)
			{
				for (int i = 0, max = m_ShowButtons.Length; i < max; i++)
				{
					if (m_ShowButtons[i] == null)
					{
						continue;
					}
					m_ShowButtons[i].Show();
				}
			}
			if (m_HideButtons != null)
			{
				for (int i = 0, max = m_HideButtons.Length; i < max; i++)
				{
					if (m_HideButtons[i] == null)
					{
						continue;
					}
					m_HideButtons[i].Hide();
				}
			}
		}
	}
	[SerializeField]
	private ButtonLayout[] m_ButtonLayouts = new ButtonLayout[4];

	[SerializeField]
	private Text m_MedalPossessionNum = null;

	/// <summary>
	/// Turned off at once because nothing here needs Update.
	/// </summary>
	void Awake()
	{
		enabled = false;
	}
	public void Load(CardSceneLayouter.ViewMode mode)
	{
		Delete();
		// PartyChange reuses the Vilalins entry, so no separate layout is configured for it.
		if (mode == CardSceneLayouter.ViewMode.PartyChange)
		{
			mode = CardSceneLayouter.ViewMode.Vilalins;
		}
		if (m_ButtonLayouts != null)
		{
			for (int i = 0, max = m_ButtonLayouts.Length; i < max; i++)
			{
				if (m_ButtonLayouts[i] == null)
				{
					continue;
				}
				// Only the first entry with a matching mode is applied, and later duplicates are
				// ignored; a mode with no entry leaves every button as it was.
				if (m_ButtonLayouts[i].m_ViewMode == mode)
				{
					m_ButtonLayouts[i].Set();
					break;
				}
			}
		}
	}
	public void Delete()
	{
	}

	public void SetIpId(int ipId)
	{
		if (m_FilteringButton == null)
		{
			return;
		}
		m_FilteringButton.SetIp(ipId);
	}

	/// <summary>
	/// 表示順を切り替えるボタンのテキスト変更
	/// </summary>
	/// <param name="text"></param>
	public void SetOrderButtonText(string text)
	{
		if (m_OrderButtonText == null)
		{
			return;
		}
		m_OrderButtonText.text = text;
	}

	/// <summary>
	/// メダル所持数テキストを変更
	/// </summary>
	/// <param name="num"></param>
	public void SetMedalNum(int num)
	{
		if (m_MedalPossessionNum == null)
		{
			return;
		}

		// Writes the localized label, " : ", then the count, so 12 medals reads as the label
		// followed by " : 12".
		m_MedalPossessionNum.text = SystemTextManager.GetText(SystemTextManager.Keywords.card_medal_num) + " : " + num;
	}
}
