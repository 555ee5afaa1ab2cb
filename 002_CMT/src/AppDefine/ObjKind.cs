// 不足していた定義: 旧版の名前。ライフ商品は全体の ObjKind.Heart (LifePurchaseConfirmWindow と同じ商品を探す)。
namespace AppDefine
{
	public static class ObjKind
	{
		public const global::ObjKind LIFE = global::ObjKind.Heart;
	}
}
