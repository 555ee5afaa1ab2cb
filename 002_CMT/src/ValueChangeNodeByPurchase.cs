/*
 * Shows a before and after value with an icon for what a purchase adds or spends. Setup stores the
 * kind and either the shop data or a bare amount, then SetupUI works out both values and LoadIcon
 * fetches the thumbnail. The Inspector field m_type picks the direction: RESULT shows values
 * already applied, DOWN shows an amount being spent, and any other type shows an amount being
 * added.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ValueChangeNodeByPurchase : MonoBehaviour
{
	[SerializeField] private Image m_Icon = null;
	private ThumbnailLoader m_IconLoader = null;

	[SerializeField] private Text m_Before = null;
	[SerializeField] private Text m_After = null;
	[SerializeField] private Text m_AfterLack = null;


	[SerializeField] private ValueChangeTypeByPurchase m_type;

	private ObjKind m_PurchaseKind = ObjKind.NONE;
	/// <summary> プレゼントボックスの場合は購入ではないのでtypeで切り替え </summary>
	private object m_PurchaseData = null;
	private int m_PurchaseValue = 0;

	/// <summary> アイコンのリソース管理（ItemsIconMasterDataが戻らないのでアイコン把握用） </summary>
	private Dictionary<string, Sprite> m_IconDict;

	public void Setup( ObjKind kind, object data)
	{
		// The node is hidden; for Gem a null data is still set up with the credit of zero,
		// while other kinds stop here.
		if(data == null){
			gameObject.SetActive(false);
			if(kind != ObjKind.Gem) return;
		}
		m_PurchaseKind = kind;
		m_PurchaseData = data;
		m_PurchaseValue = 0;
		SetupUI();
	}

	/// <summary>
	/// Used when only an amount is known; for Gem that amount is the price in SetupUI.
	/// </summary>
	public void Setup(ObjKind kind, int credit){
		m_PurchaseKind = kind;
		m_PurchaseData = null;
		m_PurchaseValue = credit;
		SetupUI();
	}

	/// <summary>
	/// UIセットアップ
	/// </summary>
	void SetupUI()
	{
		string before = string.Empty;
		string after = string.Empty;

		UserInfo user = (UserInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info];

		if(m_PurchaseKind == ObjKind.Gem ){
			ShopGemData gem = (ShopGemData)m_PurchaseData;
			int price = m_PurchaseValue;
			// Gem data, when present, replaces the amount with its credit.
			if(gem != null){
				price = gem.credit;
			}

			// Example with 100 gems and a price of 30: RESULT shows 70 to 100, DOWN 100 to 70, and
			// other types 100 to 130.
			if(m_type == ValueChangeTypeByPurchase.RESULT){
				before = (user.totalGem - price).ToString()+"";
				after = (user.totalGem).ToString()+"";
			}else if(m_type == ValueChangeTypeByPurchase.DOWN){
				before = (user.totalGem).ToString()+"";
				after = (user.totalGem-price).ToString()+"";
			}else{
				before = (user.totalGem).ToString()+"";
				after = (user.totalGem+price).ToString()+"";
			}
		}else{
			ShopItemData item = (ShopItemData)m_PurchaseData;
			before = FindBeforeValue(item);
			after = FindAfterValue(item);
		}
		m_Before.text = before;
		m_After.text = after;

		int afterVal = 0;
		// A failed parse leaves 0, which counts as not lacking; a negative after value shows
		// m_AfterLack in place of m_After.
		int.TryParse(after, out afterVal);
		m_After.gameObject.SetActive(afterVal >= 0);
		if(m_AfterLack != null)
			m_AfterLack.gameObject.SetActive(afterVal < 0);

		LoadIcon();
	}

	void LoadIcon()
	{
		int obj = 0;
		int id = 0;

		if( m_Icon == null )
		{
			return;
		}

		if( m_PurchaseKind == ObjKind.Gem )
		{
			ShopGemData goods = (ShopGemData)m_PurchaseData;
			if(goods != null){
				obj = goods.obj_kind;
				id = goods.obj_id;
			}else{
				// Without gem data the GEM_COIN icon with id 0 is loaded.
				obj = (int)ObjKind.GEM_COIN;
				id = 0;
			}
		}
		else
		{
			ShopItemData goods = (ShopItemData)m_PurchaseData;
			// DOWN shows the currency paid (purchase_kind, purchase_id); other types show the item
			// received (obj_kind, obj_id).
			if(m_type == ValueChangeTypeByPurchase.DOWN){
				obj = goods.purchase_kind;
				id = goods.purchase_id;
			}else{
				obj = goods.obj_kind;
				id = goods.obj_id;
			}
		}

		if(obj == (int)ObjKind.NONE){
			m_Icon.sprite = null;
			m_Icon.enabled = false;
		}

		// The loader is created once, bound to m_Icon, and reused by later setups.
		if( m_IconLoader == null )
		{
			m_IconLoader = new ThumbnailLoader();
			m_IconLoader.SetTarget( m_Icon );
		}
		m_IconLoader.LoadThumbnail( (ObjKind)obj, id );
	}

	/// <summary>
	/// 購入物の現在所持数を調べる
	/// </summary>
	/// <returns>The before value.</returns>
	/// <param name="data">Data.</param>
	string FindBeforeValue(ShopItemData data)
	{
		UserItemData itemData = (UserItemData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_item_data];
		UserInfo user = (UserInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info];
		int count = 0;
		switch( m_type )
		{
		//! プレゼントボックス用
		case ValueChangeTypeByPurchase.RESULT:
			// RESULT runs after the purchase, so the owned count already includes obj_value and it
			// is subtracted back: 8 owned with obj_value 5 gives a before value of 3.
			switch((ObjKind)data.obj_kind){
			case ObjKind.Heart:		count = user.life - data.obj_value;	break;
			default:				count = itemData.PuzzleItemCount( (PuzzleItem)data.obj_id) - data.obj_value; break;
			}
			break;
		case ValueChangeTypeByPurchase.DOWN:
			
			switch((ObjKind)data.purchase_kind){
			case ObjKind.Heart:		count = user.life; break;
			case ObjKind.Pecos:		count = user.pecos; break;
			case ObjKind.Item:{
				// Only purchase_id 30001 is counted, through the gacha ticket count; any other
				// item id shows 0.
				switch(data.purchase_id){
				case 30001:
					count = itemData.TicketCount((TicketItem)TicketItem.Gacha);
					break;
				default:
					count = 0;
					break;
				}
				}break;
			default:
				count = 0;
				break;
			}
			break;
		default:
			// Other types show the current puzzle item count, and FindAfterValue adds obj_value to
			// it: 3 owned plus 5 gives 8.
			count = itemData.PuzzleItemCount( (PuzzleItem)data.obj_id );
			break;
		}
		return count+"";
	}

	/// <summary>
	/// 購入後の所持数を妄想
	/// </summary>
	/// <returns>The after value.</returns>
	/// <param name="data">Data.</param>
	string FindAfterValue(ShopItemData data)
	{
		UserItemData itemData = (UserItemData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_item_data];
		UserInfo user = (UserInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info];
		int count = 0;
		switch( m_type )
		{
		case ValueChangeTypeByPurchase.RESULT:
			switch((ObjKind)data.obj_kind){
			case ObjKind.Heart:	count = user.life; break;
			default:			count = itemData.PuzzleItemCount( (PuzzleItem)data.obj_id ); break;
			}	
			break;
		case ValueChangeTypeByPurchase.DOWN:
			
			switch((ObjKind)data.purchase_kind){
			// DOWN subtracts the price from the paying currency's balance; a result below zero
			// turns on the lack text in SetupUI.
			case ObjKind.Heart:		count = user.life - data.purchase_value; break;
			case ObjKind.Pecos:		count = user.pecos - data.purchase_value; break;
			case ObjKind.Item:{
				switch(data.purchase_id){
				case 30001:
					count = itemData.TicketCount((TicketItem)TicketItem.Gacha) - data.purchase_value;
					break;
				default:
					count = 0;
					break;
				}
				}break;
			default:
				count = 0;
				break;
			}
			break;
		default:
			count = itemData.PuzzleItemCount( (PuzzleItem)data.obj_id ) + data.obj_value;
			break;
		}
		return count + "";
	}
}
