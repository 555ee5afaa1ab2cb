// 不足していた定義: bool (成否) 一つのコールバック。
public delegate void BoolParameterDel(bool value);
