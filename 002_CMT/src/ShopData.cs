/*
 * Groups shop items by ShopID, while event-shop items are kept separately under their raw shop_id.
 * The constructor creates an empty list for every ShopID value, so FetchShopItems can index any
 * enum value directly. UpdateShopData first clears only the shops present in the incoming list and
 * then appends each item. Any event item in the input clears every event shop, not just its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/**
 * 課金ショップ
 */
public class ShopData
{
	public ShopData()
	{
		this.shopItemsPerShopID = new Dictionary<ShopID, List<ShopItemData>>();
		foreach(ShopID id in Enum.GetValues(typeof(ShopID))){
			this.shopItemsPerShopID[id] = new List<ShopItemData>();
		}
		this.eventShopItems = new Dictionary<int,List<ShopItemData>>();
	}

	/**
	 * 引数で渡された情報でこのクラスが保持している情報を更新する
	 * 再取得はクリア後(成長要素系は)戦闘後(強化要素系)なので、更新すべきショップ以外の情報は壊されないはず
	 */
	public void UpdateShopData(List<ShopItemData> shopItemList)
	{
        // 渡された情報に含まれるショップIDの一覧
        List<ShopID> shopIDs = shopItemList
           .Select(x => x.GetShopID())
           .Distinct()
           .ToList();

		// Clearing per shop ID lets shops absent from the input keep their earlier items.
		foreach (ShopID id in shopIDs)
        {
			ClearShopItemsByID (id);
		}

		foreach (var shopItem in shopItemList) // 渡された情報でショップ情報を更新
		{
			var shopTypeId = shopItem.GetShopID();
			if (shopTypeId == ShopID.EventShop)
			{
				var eventId = shopItem.shop_id;
				if (!eventShopItems.ContainsKey(eventId))
				{
					eventShopItems.Add(eventId, new List<ShopItemData>());
				}
				eventShopItems[eventId].Add(shopItem);
			}
			else if(shopItemsPerShopID.ContainsKey(shopTypeId)){
				shopItemsPerShopID[shopTypeId].Add(shopItem);
			}
		}
	}
	/**
	 * 引数で指定したショップ情報を渡す
	 */
	public List<ShopItemData> FetchShopItems( ShopID id )
	{
		return shopItemsPerShopID[id];
	}
	/**
	 * 期間商品の商品情報を渡す
	 */
	public List<ShopItemData> FetchEventShopItems(int event_id)
	{
		// Both non-positive ids and unknown events return null rather than an empty list.
		if (event_id <= 0) return null;
		if(eventShopItems.ContainsKey(event_id)){
			return eventShopItems[event_id];
		}
		return null;
	}
	/**
	 * 課金ショップデータに存在するアイテム削除
	 */
	bool ClearShopItemsByID(ShopID id)
	{
		if(id == ShopID.EventShop)
		{
			eventShopItems.Clear();
		}
		else if(shopItemsPerShopID.ContainsKey(id))
		{
			shopItemsPerShopID[id].Clear();
		}
		return true;
	}

	/**
	 * 課金ショップデータに存在するアイテム削除
	 */
	void ClearAll()
	{
		foreach(var pair in shopItemsPerShopID)
		{
			pair.Value.Clear();
		}
		eventShopItems.Clear();
	}
	
	Dictionary<ShopID, List<ShopItemData>> shopItemsPerShopID;
	Dictionary<int, List<ShopItemData>> eventShopItems;
}
