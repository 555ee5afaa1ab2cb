// 不足していた定義: AssetBundleProcessor の準備・読み込みの進み具合。progress が 1 になれば終わり (失敗なら IsError も立つ)。
public class AssetBundleFetchRequest
{
	public AssetPack pack = AssetPack.INIT;		// 準備で取るバンドルの範囲
	public float progress = 0f;					// 0 〜 1
	public bool IsError = false;

	public bool IsDone
	{
		get { return progress >= 1f; }
	}
}
