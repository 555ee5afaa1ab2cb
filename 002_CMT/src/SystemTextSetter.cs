/*
 * Fills a UI Text with the system text for a keyword once asset bundles are ready. The component
 * enables itself so Update polls, and disables itself after writing; Set re-enables it only when
 * the keyword changes.
 */
using UnityEngine;

/// <summary>
/// システムテキスト設定クラス.
/// </summary>
public class SystemTextSetter : MonoBehaviour
{
	[SerializeField]
	private UnityEngine.UI.Text						m_Text;	// テキスト設定先

	[SerializeField]
	private SystemTextManager.Keywords				m_Keyword = SystemTextManager.Keywords.max;

	/// <summary>
	/// テキストデータの設定が必要かどうか.
	/// </summary>
	bool IsPrepareText {set{this.enabled = value;}}

	/// <summary> 起動時処理 </summary>
	void Awake()
	{
		if( m_Text == null )
		{
			// Falls back to a Text on the same GameObject when none is assigned.
			m_Text = this.gameObject.GetComponent<UnityEngine.UI.Text>();
		}

		// テキストデータの設定が必要.
		IsPrepareText = true;
	}

	/// <summary> 毎フレーム更新 </summary>
	void Update()
	{
		if( m_Text != null )
		{
			// 読み込み完了までアセット中断.
			if(SingletonDontDestroyMonoBehaviour<ApiConnectManager>.GetInstance().IsAssetBundlePrepared)
			{
				m_Text.text = SystemTextManager.GetText(m_Keyword);
				IsPrepareText = false;
			}
		}
	}

	/// <summary>
	/// テキストのセットを指定する.
	/// </summary>
	public void Set( SystemTextManager.Keywords keyword )
	{
		// Same keyword: the component is not re-enabled and the text is not rewritten.
		if( m_Keyword == keyword )
		{
			return;
		}
		
		m_Keyword = keyword;
		IsPrepareText = true;
	}
}
