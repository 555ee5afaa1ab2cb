/*
 * Lists series icons in a popup and reports the chosen index through OnClickedIconCallback. Init
 * creates one icon per CardIpMasterData entry plus one more, giving each its index from 0 to Count
 * and OnClickedIcon as its click handler. Clicking an icon, or pressing the main button (which
 * passes -1), invokes the callback if set and then pops the window. Nothing in this class assigns
 * the callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
///カードシリーズ選択ウィンドウ.
/// </summary>
public class CardSeriesChoiceWindow : PopupWindowBase
{
	// =============================================
	// 定数
	// =============================================

	// =============================================
	// パブリック変数
	// =============================================


	// =============================================
	// プロパティ
	// =============================================

	public Action<int> OnClickedIconCallback{ get; set; }

	// =============================================
	// プロテクト変数
	// =============================================

	// =============================================
	// シリアライズ変数
	// =============================================
	[SerializeField]
	private GameObject m_IconPrefab;//シリーズアイコンのprefab

	[SerializeField]
	private Transform m_IconParent;		//prefabの生成親


	// =============================================
	// プライベート変数
	// =============================================


	// =============================================
	// セットアップ
	// =============================================

	/// <summary>初期化.</summary>
	public override void Init( Dictionary<int, object> initData )
	{
		base.Init( initData );
		
		int count = 24;

		List<CardIpMasterData> ipDataList = CardIpMasterData.CardIpMasterDataList;
		// Without master data or a prefab no icons are made, but the window still opens.
		if( ipDataList == null )
		{
			return;
		}

		if( m_IconPrefab == null )
		{
			return;
		}

		//シリーズ数＋すべてを足した数を生成
		count = ipDataList.Count + 1;

		// For example, 6 series entries give 7 icons indexed 0 to 6.
		for( int i = 0; i < count; i++ )
		{
			GameObject item = Instantiate(m_IconPrefab) as GameObject;

			if( item == null )
			{
				// A failed instantiate stops the loop, keeping the icons made so far.
				return;
			}

			SeriesIconNode seriesIconScript = item.GetComponent<SeriesIconNode>();

			seriesIconScript.Init( i, OnClickedIcon );

			if( m_IconParent != null )
			{//親設定がありなら入力
				// SetParent keeps world scale by default, so local scale is forced back to one
				// after reparenting.
				seriesIconScript.transform.SetParent( m_IconParent );
				((RectTransform)item.transform).localScale = Vector3.one;
			}
		}
	}
	


	// =============================================
	// イベント
	// =============================================

	// =============================================
	// コルーチン
	// =============================================


	/// <summary>選択ボタンイベント.</summary>
	public void OnSelectMain()
	{
		if( OnClickedIconCallback != null )
		{
			// -1 can't collide with any icon index, since icon indices start at 0.
			OnClickedIconCallback( -1 );
		}
		
		// ウィンドウを閉じる
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow( 1 );
	}


	/// <summary>
	/// The callback runs before the window is popped.
	/// </summary>
	public void OnClickedIcon(int i)
	{
		if( OnClickedIconCallback != null )
		{
			OnClickedIconCallback( i );
		}

		// ウィンドウを閉じる
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow( 1 );
	}
}
