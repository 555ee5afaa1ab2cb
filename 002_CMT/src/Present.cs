/// <summary>
/// Gift entry from the server. The dates are strings in two formats: Unix timestamps for the valid
/// period and YYYY/MM/DD HH:MM:SS for send and update times.
/// </summary>
public class PresentInfo : OutputAll
{
	/// <summary>プレゼントID</summary>
	public int id { get; set; }
	/// <summary>カテゴリID @see ClientServerEnumData #CATEGORY</summary>
	public int kind { get; set; }
	/// <summary>種別ID @see ClientServerEnumData#GIFT_KIND</summary>
	public int type { get; set; }
	/// <summary>From ユーザーID</summary>
	public int from_user_id { get; set; }
	/// <summary>From ユーザー名</summary>
	public string from_name { get; set; }
	/// <summary>To ユーザーID</summary>
	public int user_id { get; set; }
	/// <summary>ステータス（0:未取得、1:取得済、2:受け取り拒否）@see ClientServerEnumData#GIFT_STATUS</summary>
	public int status { get; set; }
	/// <summary>オブジェクト情報</summary>
	public Obj obj { get; set; }
	/// <summary>プレゼントタイトル</summary>
	public string title { get; set; }
	/// <summary>プレゼントメッセージ</summary>
	public string comment { get; set; }
	/// <summary>キャラID（Snsで使用）</summary>
	public int chara_id_1 { get; set; }
	/// <summary>SNS画像URL</summary>
	public string sns_image { get; set; }

	/// <summary>プレゼント有効期間-開始（UnixTimeStamp文字列）</summary>
	public string from_date { get; set; }
	/// <summary>プレゼント有効期間-終了（UnixTimeStamp文字列）</summary>
	public string to_date { get; set; }
	/// <summary>送信日時 &lt;YYYY/MM/DD HH:MM:SS&gt;</summary>
	public string insert_date { get; set; }
	/// <summary>更新日時 &lt;YYYY/MM/DD HH:MM:SS&gt;</summary>
	public string update_date { get; set; }
	/// <summary>有効期限内フラグ（0: 期限切れ、1:有効期限内）</summary>
	public int expired_flag { get; set; }

	/// <summary>
	/// What the gift grants. Ranking rewards reuse this type.
	/// </summary>
	public class Obj
	{
		/// <summary>オブジェクト種別ID @see ClientServerEnumData#GIFT_OBJ_KIND</summary>
		public int obj_kind { get; set; }
		/// <summary>オブジェクトID（種類）</summary>
		public int obj_id { get; set; }
		/// <summary>値</summary>
		public int obj_value { get; set; }
	}
}
/**
 * プレゼント受け手結果情報
 */
public class PresentReceive : OutputAll
{
	/** カテゴリ種別ID @see ClientServerEnumData */
	public int kind { get; set; }
	/** プレゼントID */
	public int id { get; set; }
	/** 受け取りフラグ */
	public bool result { get; set; }
	/** キャラクター情報 */
	public CardGrowData chara { get; set; }
}
