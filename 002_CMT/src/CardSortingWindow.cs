/*
 * Lets the player pick skill-type filters and a view order, then returns both through
 * OnClosedCallback as one dictionary. Init builds one toggle per SkillTypeData entry, setting each
 * from initData keyed by skill type ID. It then turns on the view-order toggle whose sort type
 * matches the value under CardSceneLayouter.ViewOrderKey. OnSelectMain reads the toggles back into
 * the same key layout Init reads, invokes the callback and pops the window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>カードソート.</summary>
public class CardSortingWindow : PopupWindowBase
{
	// =============================================
	// シリアライズ変数
	// =============================================
	/// <summary>スキルタイプ ToggleObjectのゲームオブジェクトのプレハブ.</summary>
	[SerializeField]
	private GameObject	m_SkillTypeObjectPrefab = null;
	/// <summary>スキルタイプ ToggleObjectの親ゲームオブジェクト.</summary>
	[SerializeField]
	private Transform	m_SkillTypeParent = null;
	/// <summary>表示順グループ.</summary>
	[SerializeField]
	private ToggleGroupController m_ViewOrderGroup = null;

	// =============================================
	// プライベート変数
	// =============================================
	/// <summary>スキルタイプ ToggleObjectのリスト.</summary>
	private List<CardSkillTypeToggleObject> m_SkillTypeTglBtns = null;

	// =============================================
	// パブリック変数
	// =============================================
	/// <summary>ウィンドウのコールバック.</summary>
	public Action<Dictionary<int, object>> OnClosedCallback = null;

	// =============================================
	// セットアップ
	// =============================================

	/// <summary>初期化.</summary>
	public override void Init( Dictionary<int, object> initData )
	{
		// The base receives null. initData is read only below, keyed by skill type IDs and
		// ViewOrderKey, with each skill value a boxed bool and the order a ViewOrderSortType.
		base.Init( null );
		
		// ソート対象のスキルタイプ選択ToggleObject生成
		m_SkillTypeTglBtns = new List<CardSkillTypeToggleObject>();
		List<SkillTypeData> skillTypeDataList = SkillTypeData.DataList;
		if( skillTypeDataList != null )
		{
			for( int i = 0; i < skillTypeDataList.Count; ++i )
			{
				GameObject skillTypeObj = Instantiate( m_SkillTypeObjectPrefab ) as GameObject;
				// Passing false keeps the prefab's local layout under the new parent; scale is
				// still forced to one.
				skillTypeObj.transform.SetParent( m_SkillTypeParent, false );
				skillTypeObj.transform.localScale = Vector3.one;
				CardSkillTypeToggleObject cardSkillTypeToggleObject = skillTypeObj.GetComponent<CardSkillTypeToggleObject>();
				cardSkillTypeToggleObject.Init( skillTypeDataList[i] );
				// A skill type missing from initData keeps whatever state the toggle has after its
				// own Init.
				if( initData.ContainsKey( cardSkillTypeToggleObject.SkillTypeData.SkillTypeId ) == true )
				{
					cardSkillTypeToggleObject.IsOn = (bool)initData[cardSkillTypeToggleObject.SkillTypeData.SkillTypeId];
				}
				
				m_SkillTypeTglBtns.Add( cardSkillTypeToggleObject );
			}
		}

		// 表示順切替 ToggleObjectの初期化
		int viewOrderKey = CardSceneLayouter.ViewOrderKey;
		CardSceneLayouter.ViewOrderSortType viewOrder = CardSceneLayouter.ViewOrderSortType.None;
		// A missing key leaves the order as None.
		if( initData.ContainsKey( viewOrderKey ) == true )
		{
			viewOrder = (CardSceneLayouter.ViewOrderSortType)initData[viewOrderKey];
		}

		// トグルオブジェクトのリストを作成
		List<CardViewOrderToggleObject> toggleObjects = new List<CardViewOrderToggleObject>();
		// Each toggle in the group is expected to carry a CardViewOrderToggleObject, whose sort
		// type the Find below compares.
		foreach( Toggle item in m_ViewOrderGroup.ToggleList )
		{
			toggleObjects.Add( item.GetComponent<CardViewOrderToggleObject>() );
		}

		// ソート方法に合致するトグルオブジェクトを見つける
		CardViewOrderToggleObject targetViewOrderToggle = toggleObjects.Find((CardViewOrderToggleObject t) =>
		{
			return t.ViewOrderSortType == viewOrder;
		});

		// 合致するトグルオブジェクトが見つかった場合はそれをOnに、見つからない場合は全部Offにする
		if (targetViewOrderToggle != null)
		{
			targetViewOrderToggle.IsOn = true;
		}
		else
		{
			// With no matching toggle the whole group is cleared, and GetSortType then reports
			// None.
			m_ViewOrderGroup.SetAllTogglesOff();
		}
	}
	
	// =============================================
	// イベント
	// =============================================

	/// <summary>選択ボタンイベント.</summary>
	public void OnSelectMain()
	{
		// ソート情報を渡す
		if( OnClosedCallback != null )
		{
			OnClosedCallback.Invoke( GetSortType() );
		}
		// ウィンドウを閉じる
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow( 1 );
	}

	/// <summary>押下ソートタイプを取得する.</summary>
	private Dictionary<int, object> GetSortType()
	{
		// Built in the layout Init reads: one bool per skill type ID, plus the view order under
		// ViewOrderKey.
		Dictionary<int, object> dataList = new Dictionary<int, object>();
		foreach( CardSkillTypeToggleObject item in m_SkillTypeTglBtns )
		{
			Toggle toggle = item.GetComponent<Toggle>();
			int sortTypeId = item.SkillTypeData.SkillTypeId;
			dataList.Add( sortTypeId, toggle.isOn );
		}

		Toggle activeToggleObj = m_ViewOrderGroup.GetActiveToggle();
		// With no active toggle the order falls back to None, the same value Init uses for a
		// missing key.
		CardSceneLayouter.ViewOrderSortType activeSortType = activeToggleObj != null ? activeToggleObj.GetComponent<CardViewOrderToggleObject>().ViewOrderSortType : CardSceneLayouter.ViewOrderSortType.None;
		dataList.Add( CardSceneLayouter.ViewOrderKey, activeSortType );

		return dataList;
	}
}
