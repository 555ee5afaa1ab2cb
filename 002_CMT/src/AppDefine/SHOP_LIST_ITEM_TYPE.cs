// 不足していた定義: 通常ショップ商品の obj_id。ライフ (ハート) は 2 (LifePlusButton・ItemShopView も obj_id == 2 で探す)。
namespace AppDefine
{
	public enum SHOP_LIST_ITEM_TYPE
	{
		HEART	= 2,
	}
}
