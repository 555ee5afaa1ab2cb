/// <summary>
/// Handler for the suspension upload response. The body below parses nothing, so callers always
/// receive null.
/// </summary>
public class PuzzleSuspensionUploadResponseParam : ResponseUnpack
{
	/// <summary>
	/// コンストラクタです。
	/// </summary>
	public PuzzleSuspensionUploadResponseParam()
	{
	}

	/// <summary>
	/// レスポンスデータを解析し、クラスに格納します。
	/// </summary>
	/// <param name="api">APIとのやり取りを識別するためのID</param>
	/// <param name="json">送信対象オブジェクト</param>
	/// <returns>解析後のデータを格納したオブジェクト</returns>
	public override object Unpack(AppDefine.ApiDefine api, string json)
	{
		// Always null, so a caller cannot tell success from failure by the return value.
		return null;
    }
}
