// 不足していた定義: ジェム商品の sale_type (GemSelectEndlessListItem)。値はショップ商品の AppDefine.SALETYPE と同じ。
public enum ShopGemSaleType
{
	NotSaleing	= (int)AppDefine.SALETYPE.None,
	Discount	= (int)AppDefine.SALETYPE.Sale,
	Extra		= (int)AppDefine.SALETYPE.Extra,
}
