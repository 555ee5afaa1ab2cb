// 不足していた定義: SkinOverrideObject<T>.RequestPrefab の完了通知 (成否, 読み込んだコンポーネント)。
public delegate void SkinOverrideLoadDelegate<T>(bool success, T component);
