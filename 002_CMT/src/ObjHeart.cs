// 不足していた定義: ハート (ライフ) 商品の obj_id。通常ショップのライフ商品は obj_id 2 (AppDefine.SHOP_LIST_ITEM_TYPE.HEART)。
public enum ObjHeart
{
	HeartDegreeDownHalfHour	= (int)AppDefine.SHOP_LIST_ITEM_TYPE.HEART,
}
