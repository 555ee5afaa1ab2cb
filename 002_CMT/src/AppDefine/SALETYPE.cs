// 不足していた定義: ショップ商品の sale_type。1 がセール (LifePurchaseConfirmWindow が sale_type == 1 で価格を赤表示)。
namespace AppDefine
{
	public enum SALETYPE
	{
		None	= 0,
		Sale	= 1,
		Extra	= 2,
	}
}
