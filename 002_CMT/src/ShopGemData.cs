/**
 * ショップ情報 ( ジェム購入用 )
 */
public class ShopGemData
{
	/**
	 * 消費オブジェクトの種類
	 * @see ClientServerEnumData.PURCHASE_OBJ_KIND
	 */
	public int obj_kind = 120;

	/**
	 * 消費オブジェクトのID
	 * ジェムは常に 3 なので固定
	 */
	public int obj_id = 3;

	public ShopGemData()
	{
	}

	/** ショップID */
	public int id { get; set; }

	/** アイテムID (identification for AppStore ) */
	public string product_id { get; set; }

	/** ショップ名 */
	public string name { get; set; }

	/** 種別 */
	public int kind { get; set; }

	/** 提供クレジット量 */
	public int credit { get; set; }

	/** フリークレジット */
	public int free_credit { get; set; }

	/** 有料クレジット */
	public int pay_credit { get; set; }

	/** 商品説明 */
	public string info { get; set; }

	/** オーバー限界に達しているか */
	public bool is_limit_over { get; set; }

	/** 制限数 */
	public int limit { get; set; }

	/** ショップ開始時間 */
	public string from_date { get; set; }

	/** ショップ終了時間 */
	public string to_date { get; set; }

	/** 価格 */
	public int price { get; set; }

	/// <summary>
	/// Sale type value from the server.
	/// </summary>
	public int sale_type { get; set; }

	public CreditDetail credit_detail { get; set; }

	/// <summary>
	/// Breakdown of the granted credit.
	/// </summary>
	public class CreditDetail
	{
		public int credit { get; set; }
		public int gift { get; set; }
	}
}
