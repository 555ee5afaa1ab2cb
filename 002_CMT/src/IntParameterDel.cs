// 不足していた定義: int 一つのコールバック (IPSubMapChangeArea / IPSubMapSwitchButtons のサブマップ id)。
public delegate void IntParameterDel(int value);
