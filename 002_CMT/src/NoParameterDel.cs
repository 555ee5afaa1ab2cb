// 不足していた定義: 引数なしのコールバック。
public delegate void NoParameterDel();
