// 不足していた定義: コンティニューの種類 (ContinueMasterData の id、puzzle_continue で送る値)。
// PuzzleSetting.ConvertFailStatusToContinueKind は続けられない失敗に None を返し、PuzzleManager は DontContinue と比べるので同値。
namespace AppDefine
{
	public enum ContinueKind
	{
		None			= 0,
		Turn0			= 1,
		Bomb			= 2,
		TurnAndBomb		= 3,
		DontContinue	= None,
	}
}
