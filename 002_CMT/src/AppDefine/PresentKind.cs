// 不足していた定義: プレゼント/報酬の表示種別 (ThumbnailLoader・ObjectDataGetUtils・EventRewardInfo)。
namespace AppDefine
{
	/// <summary>
	/// Each kind has an explicit value; None is zero, the default.
	/// </summary>
	public enum PresentKind
	{
		None		= 0,
		Card		= 1,
		Item		= 2,
		IPMap		= 3,
		Pinbatch	= 4,
		PartsSmall	= 5,
		PartsLarge	= 6,
	}
}
