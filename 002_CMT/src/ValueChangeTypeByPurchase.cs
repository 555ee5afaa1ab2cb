// 不足していた定義: ValueChangeNodeByPurchase の表示の仕方 (インスペクタで選ぶ)。
public enum ValueChangeTypeByPurchase
{
	RESULT,		// 購入後: 残高は反映済み、前の値を逆算する
	DOWN,		// 購入前: 残高から値段を引いた値を出す
	UP,			// 購入前: 手に入るもの、残高に数を足した値を出す
}
