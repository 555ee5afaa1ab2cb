// 不足していた定義: AssetBundleProcessor.ePackState (ExclusionButtonCacheClear が PackState と比べる)。
// この版のバンドルはいつもサーバーから取るので、端末内のバンドルを使う状態は無い: LocalAssetBundle は PackState が取らない値。
public partial class AssetBundleProcessor
{
	public static class ePackState
	{
		public const AssetPack LocalAssetBundle = (AssetPack)(-1);
	}
}
