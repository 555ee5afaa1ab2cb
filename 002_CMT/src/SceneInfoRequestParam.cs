/// <summary>
/// 画面表示開始API リクエストパラメータ検証
/// </summary>
public class SceneInfoRequestParam : RequestPack
{
	public int type { get; set; }

	/// <summary>
	/// Screen type values for the scene info API; Map is 1.
	/// </summary>
	public enum TypeSceneInfo
	{
		None = 0,
		Map,			// マップ
	}
}
