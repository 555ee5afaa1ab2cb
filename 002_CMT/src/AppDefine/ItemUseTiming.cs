// 不足していた定義: ライフ購入品の使用タイミング (LifePurchaseInfo)。既定値 0 は Date (時限) 以外。
namespace AppDefine
{
	public enum ItemUseTiming
	{
		Date	= 1,
	}
}
