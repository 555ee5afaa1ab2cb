/*
 * Popup that holds a page URL and two buttons, set up through Init from a dictionary keyed by the
 * base class's kInit_Param_Index_* values. Entries that are missing, of the wrong type, or aimed
 * at an unassigned Text are skipped, so earlier values stay. The positive button hands control to
 * the OK callback when one was given and closes otherwise. The negative button always closes
 * through the overridable OnClose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Webページを表示するポップアップ (PopupKind.WebView / ConfirmWebView)
/// 初期化キーは PopupWindowBase.kInit_Param_Index_* (タイトル, URL, 決定時の処理, 決定/戻るボタンの文言, ページからのメッセージ)。
/// </summary>
public class WebViewWindow : PopupWithOnCloseCallback
{
	/// <summary>
	/// 初期化パラメーター (派生は 7 から)
	/// </summary>
	public class InitParameter : BaseParameter
	{
	}

	[SerializeField]
	private Text		m_PositiveButtonText	= null;		// 決定(閉じる)ボタンの文言
	[SerializeField]
	private Text		m_NegativeButtonText	= null;		// 戻るボタンの文言
	[SerializeField]
	private GameObject	m_NegativeButton		= null;		// 戻るボタン

	private string			m_Url				= string.Empty;
	private Action			m_OnOk				= null;
	private Action<string>	m_OnJavascriptMsg	= null;

	/// <summary>表示中のページ</summary>
	public string Url { get { return m_Url; } }

	public override void Init(Dictionary<int, object> initData)
	{
		// Base setup runs even when initData is null; only this class's own keys are skipped then.
		base.Init(initData);

		if (initData == null)
		{
			return;
		}

		object value;
		if (initData.TryGetValue(kInit_Param_Index_URL, out value) && value is string)
		{
			m_Url = (string)value;
		}
		if (initData.TryGetValue(kInit_Param_Index_OnOK, out value))
		{
			// A value that is not an Action becomes null here, which makes the positive button
			// fall back to closing.
			m_OnOk = value as Action;
		}
		if (initData.TryGetValue(kInit_Param_Index_SendJavascriptMsg, out value))
		{
			m_OnJavascriptMsg = value as Action<string>;
		}
		if (initData.TryGetValue(kInit_Param_Index_Positive_Text, out value) && value is string && m_PositiveButtonText != null)
		{
			m_PositiveButtonText.text = (string)value;
		}
		if (initData.TryGetValue(kInit_Param_Index_Negative_Text, out value) && value is string && m_NegativeButtonText != null)
		{
			m_NegativeButtonText.text = (string)value;
		}
	}

	/// <summary>
	/// 戻るボタンの表示
	/// </summary>
	protected void SetNegativeButtonVisible(bool isVisible)
	{
		if (m_NegativeButton != null)
		{
			m_NegativeButton.SetActive(isVisible);
		}
	}

	/// <summary>
	/// 閉じるボタン
	/// </summary>
	public virtual void OnClose()
	{
		CloseAndDestroy();
	}

	/// <summary>
	/// 決定ボタン (決定時の処理があればそれに任せ、なければ閉じる)
	/// </summary>
	public void OnClickPositive()
	{
		if (m_OnOk != null)
		{
			// The window is left open here; closing is up to the callback.
			m_OnOk();
			return;
		}
		OnClose();
	}

	/// <summary>
	/// 戻るボタン
	/// </summary>
	public void OnClickNegative()
	{
		OnClose();
	}

	/// <summary>
	/// 表示中のページから届いたメッセージ
	/// </summary>
	public void OnReceiveJavascriptMessage(string message)
	{
		if (m_OnJavascriptMsg != null)
		{
			m_OnJavascriptMsg(message);
		}
	}
}
