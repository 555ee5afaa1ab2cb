// 不足していた定義: AssetBundleLoadHelper の読み込み完了通知 (読み込んだアセット, 成否)。失敗時は (null, false)。
public delegate void OnAssetBundleLoadHelp<T>(T asset, bool success);
