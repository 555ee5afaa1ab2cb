// 不足していた定義: サーバーと取り決めた番号のうち、課金履歴 (PurchaseInfo.obj_kind) の種類。
// 値は報酬・商品の ObjKind と同じ (ShopGemData.obj_kind の既定 120 がジェム)。
public static class ClientServerEnumData
{
	public enum PURCHASE_OBJ_KIND
	{
		HEART		= (int)ObjKind.Heart,
		GEM			= (int)ObjKind.Gem,
		PUZZLE_ITEM	= (int)ObjKind.Item,
	}
}
