/*
 * Shows a two-button confirm popup. Init clears the title so the bar image hides, and lets the
 * base apply init data. It then takes optional yes and no callbacks and picks the body text colour
 * from the IsCaution flag, using the default colour when the flag is absent. Each button runs its
 * callback if one is set and otherwise closes and destroys the window.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

/// <summary>
/// YESNOモーダル
/// </summary>
public class YesNoWindow : PopupWindowBase
{
	public class InitParameter : PopupWindowBase.BaseParameter
	{
		public const int CbYes		= 2;			//yesを押したときのコールバック
		public const int CbNo		= 3;			//noを押したときのコールバック
		public const int IsCaution	= 4;			//注意メッセージか判定
	}

	[SerializeField]
	protected Image		m_TitleBaseImage = null;			// ダイアログタイトルのバー
	// member
	private System.Action	m_OnCallBackYes	= null;
	private System.Action	m_OnCallBackNo	= null;
	[SerializeField]
	private	Color32			_defaultTextColor	= new Color32(0x32, 0x32, 0x32, 255);
	[SerializeField]
	private	Color32			_cautionTextColor	= Color.red;

	/// <summary>
	/// 破棄
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		// Dropping the callbacks on destroy releases whatever they capture.
		m_OnCallBackYes	= null;
		m_OnCallBackNo	= null;
	}
/**
 * @breaf	初期化処理
 */
	public override void Init(Dictionary<int,object> initData)
	{
		SetTitleText(null);
		
		base.Init(initData);
		
		if (initData == null)
		{
			return;
		}

		if (initData.ContainsKey(InitParameter.CbYes))
		{
			SetCallBackYes((System.Action)initData[InitParameter.CbYes]);
		}
		if (initData.ContainsKey(InitParameter.CbNo))
		{
			SetCallBackNo((System.Action)initData[InitParameter.CbNo]);
		}
		if (initData.ContainsKey(InitParameter.IsCaution))
		{
			// The value must be a bool, because the unboxing cast fails on any other type.
			bool isCaution = (bool)initData[InitParameter.IsCaution];
			
			if(isCaution == false)
			{
				SetBodyTextColor(_defaultTextColor);	
			}
			else
			{
				SetBodyTextColor(_cautionTextColor);
			}
		}
		else
		{
			SetBodyTextColor(_defaultTextColor);
		}
	}
	
	//呼び出し元はCbYesで取ってきている方法があるので、基本的にCbYesを使う方がいいはず
	public void SetCallBackYes(System.Action callback)
	{
		m_OnCallBackYes = callback;
	}
	
	public void SetCallBackNo(System.Action callback)
	{
		m_OnCallBackNo = callback;
	}
	
	public override void SetTitleText(string text)
	{
		base.SetTitleText(text);
		if(m_TitleBaseImage != null)
		{
			m_TitleBaseImage.enabled = !string.IsNullOrEmpty(text);
		}
	}
	
	//本文の設定
	public void SetBodyTextColor(Color col)
	{
		// Without a body text the colour is ignored.
		if(m_BodyText == null)
		{
			return;
		}

		m_BodyText.color = col;
	}
	
	/// <summary>
	/// 「YES」ボタンが押された
	/// </summary>
	public void OnYes()
	{
		// A set callback replaces the close, so the callback must close the window itself when
		// that is wanted.
		if(m_OnCallBackYes != null)
		{
			m_OnCallBackYes();
		}
		else
		{
			CloseAndDestroy();
		}
	}
	
	/// <summary>
	/// 「NO」ボタンが押された
	/// </summary>
	public void OnNo()
	{
		if(m_OnCallBackNo != null)
		{
			m_OnCallBackNo();
		}
		else
		{
			CloseAndDestroy();
		}
	}
}
