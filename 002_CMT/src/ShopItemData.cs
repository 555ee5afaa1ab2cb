/**
 * ショップアイテム情報
 */
public class ShopItemData
{
	/** ID */
	public int id { get; set; }
 
	/** アイテムID */
	public int obj_id { get; set; }
 
	/** 種別 */
	public int obj_kind { get; set; }
 
	/** アイテム個数 */
	public int obj_value { get; set; }
 
	/** ショップ種別ID @see  ClientServerEnumData.SHOP_K or  GameDefine.TargetShop
	 * @see  KakuninPopupItemShop  の 話が聞ける場所 のと同じ [0:チャレンジダンジョンショップ ,
	 * 1: チャレンジダンジョンショップ, ･･･6:チャレンジダンジョンショップ,
	 * 7:10:溜まった苦手解消ショップ,11:20:成長全般ショップ,21:30:苦手解消フェスショップ, 31:40:成長全般イベントショップ,
	 * 
	 * 41:サファイアショップ
	 * 50:天界の階層イベントショップ
	 */
	public int shop_id { get; set; }
 
	/** 制限数 */
	public int limit { get; set; }
 
	/** 制限数 - 現在の購入数 */
	public int limit_current { get; set; }
 
	/** 交換条件（ジェム数 or イベントポイント） */
	public int purchase_id { get; set; }
 
	/** 交換条件種別（ジェム） */
	public int purchase_kind { get; set; }
 
	/** 交換条件種別のオブジェクトID */
	public int purchase_value { get; set; }
 
	/** 購入条件種別 @see  ClientServerEnumData.SHOP_TYPE  */
	public int check_type { get; set; }
 
	/** 条件1 */
	public int check_1 { get; set; }
 
	/** 説明 */
	public string info { get; set; }
 
	/** ショップ名 */
	public string name { get; set; }
 
	/** ショップ開始時間 */
	public string from_date { get; set; }
 
	/** ショップ終了時間 */
	public string to_date { get; set; }
	
	/** ピックアップフラグ */
	public int pickup_flag { get; set; }

	public int sale_type { get; set; }
	
	/** 限定ラベル */
	public string sale_text { get; set; }

	/// <summary>
	/// Any shop_id above the EventShop value counts as an event shop. Each such id is a separate
	/// event shop grouped under EventShop.
	/// </summary>
	public bool IsEventShop()
	{
		return shop_id > (int)ShopID.EventShop;
	}
	public ShopID GetShopID()
	{
		if (IsEventShop())
		{
			return ShopID.EventShop;
		}
		return (ShopID)shop_id;
	}
	public ShopItemData CopyShop(int num)
	{
		// Only single-unit items can be copied. The copy sells num units at num times the unit
		// price, for example 1 unit at 50 with num 3 gives 3 units at 150.
		if (obj_value != 1) return null;

		var obj = new ShopItemData();
		obj.id = id;
		obj.obj_id = obj_id;
		obj.obj_kind = obj_kind;
		obj.obj_value = num;
		obj.shop_id = shop_id;
		obj.limit = limit;
		obj.limit_current = limit_current;
		// A negative remaining count is shown as 0.
		if (obj.limit_current < 0)
		{
			obj.limit_current = 0;
		}

		// The copy does not carry from_date, to_date, check_type or check_1, so they keep their
		// defaults.
		obj.purchase_id = purchase_id;
		obj.purchase_kind = purchase_kind;
		obj.purchase_value = purchase_value * num;
		obj.info = info;
		obj.name = name;
		obj.pickup_flag = pickup_flag;
		obj.sale_type = sale_type;
		obj.sale_text = sale_text;

		return obj;
	}
}
