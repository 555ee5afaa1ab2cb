/*
 * Shows a one-button popup. Init hides the title bar image by clearing the title, lets the base
 * apply init data, and takes an optional OK callback from key CbOk.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

/// <summary>
/// OKモーダル
/// </summary>
public class OkWindow : PopupWindowBase
{
	public class InitParameter : PopupWindowBase.BaseParameter
	{
		public const int CbOk = 2;
	}

	[SerializeField]
	protected Image		m_TitleBaseImage = null;			// ダイアログタイトルのバー
	// member
	protected Action	m_OnCallBackOk	= null;
	
	/// <summary>
	/// 破棄
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		// Dropping the callback on destroy releases whatever it captures.
		m_OnCallBackOk	= null;
	}
	
	/// <summary>
	/// 初期化処理
	/// </summary>
	public override void Init( Dictionary<int,object> initData )
	{
		SetTitleText(null);
		
	    base.Init( initData );
		
	    if ( initData == null )
	    {
		    return;
	    }
	
	    if ( initData.ContainsKey( InitParameter.CbOk ) )
	    {
		    SetCallBackOk((Action)initData[InitParameter.CbOk]);
	    }
	}
	
	public void SetCallBackOk(Action callback)
	{
		m_OnCallBackOk = callback;
	}
	
	public override void SetTitleText(string text)
	{
		base.SetTitleText(text);
		// A null or empty title hides the bar image.
		if(m_TitleBaseImage != null)
		{
			m_TitleBaseImage.enabled = !string.IsNullOrEmpty(text);
		}
	}
	
	/// <summary>
	/// 「OK」ボタンが押された
	/// </summary>
	public void OnOk()
	{
		// A set callback replaces the default close, so the callback must close the window itself
		// if the window should close.
		if(m_OnCallBackOk != null)
		{
			m_OnCallBackOk();
		}
		else
		{
			CloseAndDestroy();
		}
	}
}
