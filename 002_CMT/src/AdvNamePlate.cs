/*
 * Shows or hides a speaker name plate made of a background image and a text label. Show enables
 * both parts and writes the name, while Hide blanks the name and then disables both, with
 * SetVisible tracking the current state.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ADV再生中の名前欄表示クラス
/// </summary>
public class AdvNamePlate : MonoBehaviour
{
	/// <summary>名前欄板のImageコンポーネント参照</summary>
	[SerializeField]
	private Image m_PlateImage;
	/// <summary>名前欄テキストのTextコンポーネント参照</summary>
	[SerializeField]
	private Text m_NameText;
	private bool m_ShowFlag = true;

	/// <summary>
	/// 開始
	/// </summary>
	/// <param name="name"></param>
	public void Show(string name)
	{
		SetVisible(true);

		if (m_NameText != null)
		{
			m_NameText.text = name;
		}
	}

	/// <summary>
	/// 名前非表示
	/// </summary>
	public void Hide()
	{
		if (m_NameText != null)
		{
			m_NameText.text = string.Empty;
		}

		SetVisible(false);
	}

	/// <summary>
	/// 表示設定切り替え
	/// </summary>
	/// <param name="flag">表示フラグ</param>
	private void SetVisible(bool flag)
	{
		// The flag starts true, so the first Show leaves the parts in their scene-set enabled
		// state, and repeated calls with the same value return here.
		if (m_ShowFlag == flag)
		{
			return;
		}

		if (m_PlateImage != null)
		{
			m_PlateImage.enabled = flag;
		}

		if (m_NameText != null)
		{
			m_NameText.enabled = flag;
		}

		m_ShowFlag = flag;
	}
}
