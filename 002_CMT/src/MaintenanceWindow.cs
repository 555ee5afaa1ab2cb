/*
 * Shows a single-button maintenance popup whose body text comes from init key MaintenanceDetail
 * and is resized to the text's preferred height. While the animation flag is set, a coroutine pins
 * the scroll view to its top each frame. Pressing OK runs the optional callback from key
 * CallbackOnOk, then closes and destroys the window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

/// <summary>
/// メンテナンスモーダル
/// </summary>
public class MaintenanceWindow : PopupWindowBase
{
	public class InitParameter : PopupWindowBase.BaseParameter
	{
		public const int MaintenanceDetail	= 2;

		public const int CallbackOnOk		= 3;
	}

	//メンバ
	[SerializeField]
	private ScrollRect          _scrollRect;

	Action						_callbackOnOk;

    //////////////////////////////////////////////////////////////////////
    //パブリックメソッド
    //////////////////////////////////////////////////////////////////////

    /// <summary>
    /// 初期化処理
    /// </summary>
    public override void Init( Dictionary<int,object> initData )
	{
	    base.Init( initData );
		
	    if ( initData == null )
	    {
		    return;
	    }

		// Without a detail entry the body text is set to an empty string.
		string			msgMaintenance	= string.Empty;

	    if ( initData.ContainsKey( InitParameter.MaintenanceDetail ) )
	    {
		    msgMaintenance	= ( string )initData[InitParameter.MaintenanceDetail];
	    }

		if ( initData.ContainsKey( InitParameter.CallbackOnOk ) )
		{
			_callbackOnOk	= ( Action )initData[InitParameter.CallbackOnOk];
		}

		m_BodyText.text	= msgMaintenance;
		
		//編集モードとかのサイズとつじつまの合わせができない
		m_BodyText.rectTransform.sizeDelta		= new Vector2(
													m_BodyText.rectTransform.sizeDelta.x
													, m_BodyText.preferredHeight
													);
		// The body text needs a LayoutElement. Its preferred height is set to the resized rect
		// height so the layout reserves room for the whole text.
		m_BodyText.GetComponent<LayoutElement>().preferredHeight	= m_BodyText.rectTransform.sizeDelta.y;
    }

	/// <summary>
	/// 開く（アニメーション開始
	/// </summary>
	public override void Open(bool isFast = false)
	{
		base.Open( isFast );

//------------------------------------------------
		//テキストがLayoutサイズよりも大きくなると勝手にはみ出すので、強制的に戻す
		StartCoroutine( HoldScroll() );
	}

//------------------------------------------------
	IEnumerator HoldScroll()
	{
		if ( _scrollRect == null )
		{
			yield break;
		}
		
		// A verticalNormalizedPosition of 1 is the top of the content. The loop ends on the first
		// frame the animation flag is false.
		while(	mAnimationFlag	)
		{
			_scrollRect.verticalNormalizedPosition			= 1.0f;
			yield return null;
		}
	}

    //////////////////////////////////////////////////////////////////////
    //ボタンイベント
    //////////////////////////////////////////////////////////////////////

	/// <summary>
	/// 閉じるボタンイベント(唯一のボタン
	/// </summary>
	public void OnOk()
	{
		if ( _callbackOnOk!= null )
		{
			_callbackOnOk();
		}

		CloseAndDestroy();
	}
}
