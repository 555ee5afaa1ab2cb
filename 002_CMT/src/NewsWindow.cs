/*
 * Sets up a web-view popup for news pages from the shared init dictionary. After the base Init it
 * reads the display mode. It then decides whether the back (negative) button shows and what it
 * says, and resizes the page frame when both a width and a height are given. Mode exposes the
 * resolved mode to callers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// お知らせのページを表示するポップアップ (PopupKind.NewsWindow)
/// </summary>
public class NewsWindow : WebViewWindow
{
	/// <summary>
	/// 初期化キー (TITLE, URL, CLOSE は Webビューと同じ番号)
	/// </summary>
	public enum InputType
	{
		TITLE		= kInit_Param_Index_Title,
		URL			= kInit_Param_Index_URL,
		BACK		= 3,							// 戻るボタンの文言 (nullなら戻るボタンなし)
		CLOSE		= kInit_Param_Index_Positive_Text,
		WIDTH		= 5,							// ページの幅 (int)
		HEIGHT		= 6,							// ページの高さ (int)
		WindowMode	= 7,							// 表示モード (WindowMode または int)
	}

	/// <summary>
	/// 表示モード
	/// </summary>
	public enum WindowMode
	{
		List	= 0,	// 一覧から開いたページ (戻るボタンあり)
		Detail	= 1,	// 単独のページ (閉じるボタンだけ)
	}

	[SerializeField]
	private RectTransform	m_PageFrame		= null;		// ページの表示枠
	[SerializeField]
	private Text			m_BackButtonText	= null;		// 戻るボタンの文言

	private WindowMode		m_WindowMode	= WindowMode.List;

	public WindowMode Mode { get { return m_WindowMode; } }

	public override void Init(Dictionary<int, object> initData)
	{
		base.Init(initData);

		if (initData == null)
		{
			return;
		}

		object value;
		if (initData.TryGetValue((int)InputType.WindowMode, out value) && value != null)
		{
			// Convert.ToInt32 accepts either a WindowMode or a plain int, so 1 gives Detail; a
			// value it cannot convert throws.
			m_WindowMode = (WindowMode)System.Convert.ToInt32(value);
		}

		// By default the back button shows only in List mode. A BACK entry overrides this: a
		// string shows the button with that label, and any other value, null included, hides it.
		bool isBack = m_WindowMode == WindowMode.List;
		if (initData.TryGetValue((int)InputType.BACK, out value))
		{
			isBack = value is string;
			if (isBack && m_BackButtonText != null)
			{
				m_BackButtonText.text = (string)value;
			}
		}
		SetNegativeButtonVisible(isBack);

		object width, height;
		// The frame is resized only when both keys are present. Each value goes through
		// Convert.ToSingle, so ints work: 600 and 800 give a sizeDelta of (600, 800).
		if (m_PageFrame != null && initData.TryGetValue((int)InputType.WIDTH, out width) && initData.TryGetValue((int)InputType.HEIGHT, out height))
		{
			m_PageFrame.sizeDelta = new Vector2(System.Convert.ToSingle(width), System.Convert.ToSingle(height));
		}
	}
}
