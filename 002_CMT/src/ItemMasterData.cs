/*
 * Describes an item row whose id encodes a category and a kind as category × 100 + kind. Its sale
 * window is held as DateTime values parsed from text. Only the constructor derives Category, Kind
 * and the dates; setting item_id or the date text later does not update them. SetMasterRecords
 * loads rows into a shared static MasterDataTable. GetMasterData scans it by id, and
 * ConvertToItemId and ParseCategoryAndKind convert between ids and category and kind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public struct ItemMasterData
{
	private static MasterDataTable m_Table = new MasterDataTable(MasterDataType.ItemMasterData);

	/// <summary>
	/// ParseCategoryAndKind treats ids at or above this bound, and negative ids, as 0. Parsed
	/// categories therefore only range over 0 to 4.
	/// </summary>
	private const int ITEM_LIMIT_ID = 500;
	
	// =========================================
	// Properties.
	
	public ItemMasterData(
		int itemId,						// アイテムID.
		string itemName,				// アイテム名.
		string iconName,				// アイコン名.
		Int32 purchasePriceGem,			// 購入金額(GEM).
		Int32 purchasePricePec, 		// 購入金額(ペコ).
		Int32 salePricePec,				// 売却金額(ペコ).
		Boolean buyFlag,				// 購入許可.
		Boolean sellFlag,				// 売却許可.
		string startDate,				// 販売開始日.
		string endDate					// 販売終了日.
		) : this()
	{
		this.item_id = itemId;
		// The out arguments can target struct fields here because this() has already zeroed the
		// struct. The bool result is ignored, so an id with kind 0 still constructs.
		ParseCategoryAndKind(this.item_id, out this.item_category, out this.item_kind);
		this.item_name = itemName;
		this.icon_name = iconName;
		this.pur_price_gem = purchasePriceGem;
		this.pur_price_pec = purchasePricePec;
		this.sale_price_pec = salePricePec;
		this.is_enable_buy = buyFlag;
		this.is_enable_sell = sellFlag;
		this.start_date_text = startDate;
		this.end_date_text = endDate;

		// The dates are parsed once here, and IsValid reads only these DateTime fields. Editing
		// start_date_text or end_date_text afterwards does not move the sale window. The end date
		// alone is given DateUtils.DATE_MAX as an extra argument.
		this.start_date = DateUtils.GetDateTimeFromString(this.start_date_text);
		this.end_date = DateUtils.GetDateTimeFromString(this.end_date_text, DateUtils.DATE_MAX);
	}

	/// <summary>
	/// アイテムID.
	/// </summary>
	// 直接使えないように.
	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int m_ItemId; public int item_id { get { return this.m_ItemId; } set { this.m_ItemId = value; } }
	/// <summary>
	/// 外部参照用.
	/// </summary>
	public int ItemId
	{
		get { return this.item_id; }
	}

	/// <summary>
	/// アイテムカテゴリ・種別.
	/// </summary>
	private AppDefine.ItemCategory item_category;
	/// <summary>
	/// Category and Kind hold their default zero values unless the constructor set them.
	/// </summary>
	public AppDefine.ItemCategory Category
	{
		get { return this.item_category; }
	}
	private int item_kind;
	public int Kind
	{
		get { return this.item_kind; }
	}

	/// <summary>
	/// アイテム名.
	/// </summary>
	// 直接使えないように.
	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string m_ItemName; public string item_name { get { return this.m_ItemName; } set { this.m_ItemName = value; } }
	/// <summary>
	/// 外部参照用.
	/// </summary>
	public string ItemName
	{
		get { return this.item_name; }
	}
	
	/// <summary>
	/// アイコン名.
	/// </summary>
	// 直接使えないように.
	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string m_IconName; public string icon_name { get { return this.m_IconName; } set { this.m_IconName = value; } }
	/// <summary>
	/// 外部参照用.
	/// </summary>
	public string IconName
	{
		get { return this.icon_name; }
	}
	
	
	/// <summary>
	/// 購入金額(GEM).
	/// </summary>
	// 直接使えないように.
	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int m_PurPriceGem; public int pur_price_gem { get { return this.m_PurPriceGem; } set { this.m_PurPriceGem = value; } }
	/// <summary>
	/// 外部参照用.
	/// </summary>
	public int PurchasePriceGem
	{
		get { return this.pur_price_gem; }
	}


	/// <summary>
	/// 購入金額(ペコ).
	/// </summary>
	// 直接使えないように.
	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int m_PurPricePec; public int pur_price_pec { get { return this.m_PurPricePec; } set { this.m_PurPricePec = value; } }
	/// <summary>
	/// 外部参照用.
	/// </summary>
	public int PurchasePricePecos
	{
		get { return this.pur_price_pec; }
	}
	
	
	/// <summary>
	/// 購入許可.
	/// </summary>
	// 直接使えないように.
	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private bool m_IsEnableBuy; public bool is_enable_buy { get { return this.m_IsEnableBuy; } set { this.m_IsEnableBuy = value; } }
	/// <summary>
	/// 外部参照用.
	/// </summary>
	public bool IsEnableBuy
	{
		get { return this.is_enable_buy; }
	}
	
	
	/// <summary>
	/// 売却金額(ペコ).
	/// </summary>
	// 直接使えないように.
	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private int m_SalePricePec; public int sale_price_pec { get { return this.m_SalePricePec; } set { this.m_SalePricePec = value; } }
	/// <summary>
	/// 外部参照用.
	/// </summary>
	public int SalePricePecos
	{
		get { return this.sale_price_pec; }
	}


	/// <summary>
	/// 売却許可.
	/// </summary>
	// 直接使えないように.
	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private bool m_IsEnableSell; public bool is_enable_sell { get { return this.m_IsEnableSell; } set { this.m_IsEnableSell = value; } }
	/// <summary>
	/// 外部参照用.
	/// </summary>
	public bool IsEnableSell
	{
		get { return this.is_enable_sell; }
	}


	/// <summary>
	/// 販売開始日.
	/// </summary>
	// 直接使えないように.
	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string m_StartDateText; public string start_date_text { get { return this.m_StartDateText; } set { this.m_StartDateText = value; } }
	// 外部からは直接参照させない方向で.
	private DateTime start_date;
	
	
	/// <summary>
	/// 販売終了日.
	/// </summary>
	// 直接使えないように.
	[System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
	private string m_EndDateText; public string end_date_text { get { return this.m_EndDateText; } set { this.m_EndDateText = value; } }
	// 外部からは直接参照させない方向で.
	private DateTime end_date;
	
	/// <summary>
	/// アイテムが現在アクセス可能な期間か否か.
	/// </summary>
	public bool IsValid
	{
		// DateUtils decides validity from the two parsed DateTime fields only.
		get { return DateUtils.IsValidDate(this.start_date, this.end_date); }
	}
	
	
	// getter.
	public static List<ItemMasterData> DataList
	{
		get
		{
			// The cast assumes the table's list is a List of this struct, as SetMasterRecords
			// stores.
			return (List<ItemMasterData>)m_Table.DataList;
		}
	}
	/// <summary>
	/// Forwarded from the table unchanged.
	/// </summary>
	public static int DataMax
	{
		get { return m_Table.DataMax; }
	}

	
	// 更新.
	public static void SetMasterRecords(IList data)
	{		
		// Replaces the table's rows. Any element of another type makes Cast throw.
		m_Table.SetMasterList(data.Cast<ItemMasterData>().ToList());
	}

	/// <summary>
	/// ItemID指定でItemMasterDataを取得.
	/// </summary>
	public static ItemMasterData GetMasterData(int itemId)
	{
		List<ItemMasterData> list = DataList;
		
		// Ids of 0 or below skip the scan entirely. Otherwise the scan is linear and the first row
		// with a matching item_id is returned.
		if (list != null && itemId > 0)
		{
			for (int i = 0, max = list.Count; i < max; i++)
			{
				if (list[i].item_id == itemId)
					return list[i];
			}
		}
		// As a struct the result is never null. A miss returns a row with item_id 0, null strings,
		// false flags and zero prices, so callers test ItemId against 0.
		return new ItemMasterData { item_id = 0 };
	}


	/// <summary>
	/// アイテムカテゴリ・種別指定でItemIdを取得.
	/// </summary>
	public static int ConvertToItemId(AppDefine.ItemCategory category, int kind)
	{
		// Negative kinds are clamped to 0, but kinds above 99 are not capped. Category 2 with kind
		// 105 gives 305, which ParseCategoryAndKind reads back as category 3, kind 5.
		if (kind < 0) kind = 0;
		// Category 3 with kind 7 gives 307.
		return (int)category * 100 + kind; 
	}

	/// <summary>
	/// ItemId指定でアイテムカテゴリ・種別を取得.
	/// </summary>
	public static bool ParseCategoryAndKind(int itemId, out AppDefine.ItemCategory category, out int kind)
	{
		// An out-of-range id becomes 0 and parses as category 0, kind 0, returning false.
		if (itemId < 0 || itemId >= ITEM_LIMIT_ID) itemId = 0;

		// 307 splits into category 3 and kind 7, while 300 splits into category 3 and kind 0.
		category = (AppDefine.ItemCategory)(itemId / 100);
		kind = itemId % 100;

		// The result is true only for a nonzero kind, so id 200 returns false even though its
		// category is 2.
		return (kind > 0);
	}
}
