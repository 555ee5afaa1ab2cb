// 不足していた定義: アイテムマスターのカテゴリ。item_id = カテゴリ * 100 + 種別 (ItemMasterData、ITEM_LIMIT_ID 500 なので 0〜4)。
// 番号は ItemType の桁に合わせた (PuzzleItem 1 = 1xxxx、TicketItem 3 = 3xxxx、PaymentItem 4 = 4xxxx のメダル)。
// PLAY はショップ商品の obj_kind として比較される (ItemShopView のライフ商品) ので ObjKind.Heart と同値。
namespace AppDefine
{
	public enum ItemCategory
	{
		None			= 0,
		PuzzleItem		= 1,
		EventPointItem	= 2,
		TicketItem		= 3,
		PaymentItem		= 4,
		Max				= 5,
		PLAY			= (int)global::ObjKind.Heart,
	}
}
