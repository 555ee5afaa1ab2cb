/*
 * Shows one row of a medal exchange list. Set stores the shop entry and callback, fills the icon,
 * item amount, remaining count and medal price, and decides whether the exchange button is active.
 * OnExchange passes the stored entry back to that callback.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class VillainsItemShopNode : MonoBehaviour {

	[SerializeField]
	private ItemIconViewer	m_Icon;

	[SerializeField]
	private NumberViewer	m_ItemNum;

	[SerializeField]
	private Text			m_RemainingNum;

	[SerializeField]
	private NumberViewer	m_NeedMedalNum;

	[SerializeField]
	private ExclusionButton m_ExChangeButton;

	private ShopItemData	m_ShopInfo;

	/// <summary>
	/// Receives m_ShopInfo when the exchange button is pressed; if null, OnExchange does nothing.
	/// </summary>
	private Action<ShopItemData>	m_Callback;

	public void Set(ShopItemData info, int have_medal, Action<ShopItemData> callback) {
		this.m_ShopInfo = info;

		this.m_Callback = callback;

		// アイコンの設定
		if ( this.m_Icon != null ) {
			this.m_Icon.SetIcon((ObjKind)info.obj_kind, info.obj_id);
		}

		if ( this.m_ItemNum != null ) {
			this.m_ItemNum.SetValue(info.obj_value, false, false);
		}

		if ( this.m_RemainingNum != null ) {
			this.m_RemainingNum.text = info.limit_current.ToString();
		}

		if ( this.m_NeedMedalNum != null ) {
			this.m_NeedMedalNum.SetValue(info.purchase_value, false, false);
		}

		if ( this.m_ExChangeButton != null ) {
			
			// The button is active only when stock remains and the medals cover the price, e.g. 50
			// held and a price of 30 leaves 20, so it is active, while a price of 60 leaves -10
			// and it is not; zero remaining disables it whatever the medals.
			if( info.limit_current > 0 ) {				
				// 所持数の方が大きければ
				if( have_medal - info.purchase_value >= 0 ) {
					this.m_ExChangeButton.SetTouchActive(true);					
				}
				else{
					this.m_ExChangeButton.SetTouchActive(false);					
				}
			}
			else{
				this.m_ExChangeButton.SetTouchActive(false);
			}
		}
	}
				
	public void OnExchange() {
		if( this.m_Callback != null ) {
			this.m_Callback(this.m_ShopInfo);
		}
	}
}
