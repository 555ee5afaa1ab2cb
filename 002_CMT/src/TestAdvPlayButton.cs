using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// テストスクリプト
/// </summary>
public class TestAdvPlayButton : ExclusionButton
{
	/// <summary>「指定したスクリプトから実行」時のファイル名入力欄</summary>
	[SerializeField] private InputField m_FileNameInputField;

	/// <summary>
	/// 入力欄の確認
	/// </summary>
	public void OnPlayAdv()
	{
		// Only checks that the field is set; nothing else happens here.
		if (m_FileNameInputField == null)
		{
			return;
		}
	}
}
