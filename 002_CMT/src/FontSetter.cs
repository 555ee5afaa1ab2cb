using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// フォントをセットする
/// </summary>
public class FontSetter : MonoBehaviour
{
	[SerializeField] private Text m_Text = null;                                        //!< フォント情報.
	[SerializeField] private FontStyleSetting.StyleType m_FontStyle = FontStyleSetting.StyleType.Normal;	//!< フォントスタイル.

	private int m_DefFontSize = 0;
	private Color m_DefFontColor = Color.black;
	private bool m_Initialize = false;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		Initialize();
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		// Covers the case where Awake did not run before the first frame; Initialize disables this
		// component so Update stops afterward.
		Initialize();
	}

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	private void Initialize()
	{
		if(m_Initialize == true)
		{
			return;
		}
		enabled = false;
		m_Initialize = true;

		if(m_Text == null)
		{
			m_Text = gameObject.GetComponent<Text>();
		}

		if(m_Text != null)
		{
			// Defaults are captured once so UpdateStyle can reset to them before the style adds
			// its own size and color.
			m_DefFontSize = m_Text.fontSize;
			m_DefFontColor = m_Text.color;
		}

		UpdateStyle();
	}

	/// <summary>
	/// Sets the style.
	/// </summary>
	public void UpdateStyle()
	{
		if(m_Text == null)
		{
			return;
		}

		// Restoring defaults first means a Custom style with size 0 keeps the Text's own size, not
		// a size left by an earlier style.
		m_Text.fontSize = m_DefFontSize;
		m_Text.color = m_DefFontColor;
		FontStyleSetting.SetAppFontStyleToText(m_FontStyle,m_Text);
	}
}
