// 不足していた定義: 取得するアセットバンドルの範囲 (PlayerPrefs "ASSET_PACK")。
// 初回は既定値 0 (INIT、SaveAssetVersion が保存しない)、チュートリアル後に 1 を書いて全部を取り直すので ALL = 1。
public enum AssetPack
{
	INIT		= 0,
	ALL			= 1,
	TUTORIAL	= 2,
}
