// 不足していた定義: IPResourceLoadUtils の読み込み完了通知 (生成したオブジェクト)。
public delegate void OnIPResourceLoadUtils<T>(T result);
