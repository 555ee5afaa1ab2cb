/// <summary>
/// Handler with no override of its own, so parsing is left entirely to ResponseUnpack.
/// </summary>
public class StageUpdateResponseParam : ResponseUnpack
{
	/// <summary>
	/// コンストラクタです。
	/// </summary>
	public StageUpdateResponseParam()
	{
	}
}
