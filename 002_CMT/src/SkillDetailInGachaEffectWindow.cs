/*
 * Result popup that shows one card through a CardIconViewer and switches its prompt text.
 * SetDisplayTapType(true) shows the result prompt and hides the tap prompt, and false does the
 * reverse. References that are not assigned are skipped.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 最終結果
/// </summary>
public class SkillDetailInGachaEffectWindow : PopupWindowBase
{
	[SerializeField]
	private CardIconViewer m_CardIconViewer;
	[SerializeField]
	private GameObject m_TapText;
	[SerializeField]
	private GameObject m_TapResultText;
	

	/// <summary>
	/// 最終結果セット
	/// </summary>
	public void SetCardDetail(int charaId)
	{
		if (this.m_CardIconViewer != null) this.m_CardIconViewer.SetCardId(charaId);
	}
	
	/// <summary>
	/// 表示切り替え
	/// </summary>
	public void SetDisplayTapType(bool isEnd)
	{
		if (isEnd)
		{
			if (this.m_TapResultText != null) this.m_TapResultText.SetActive(true);
			if (this.m_TapText != null) this.m_TapText.SetActive(false);
		}
		else
		{
			if (this.m_TapText != null) this.m_TapText.SetActive(true);
			if (this.m_TapResultText != null) this.m_TapResultText.SetActive(false);
		}
	}
}
