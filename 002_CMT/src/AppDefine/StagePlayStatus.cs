// 不足していた定義: ステージのプレイ結果 (サーバーの stage status、puzzle_finish の play_result)。
namespace AppDefine
{
	public enum StagePlayStatus
	{
		None	= 0,
		Cleared	= 1,
		Retire	= 2,
	}
}
