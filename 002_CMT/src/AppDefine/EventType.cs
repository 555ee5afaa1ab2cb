// 不足していた定義: ステージ/イベントのカテゴリ (ステージマスターの category_id、サーバーの category)。
// Normal = 2 (StageMasterData のコメント「ノーマルステージ(2)」)。イベントは 3〜7 (NewStagePlayButton が 3..7 を走査)、
// 並びは EventInfo.Type と同じ (カテゴリ = Type + 2)。無限のステージは Particle のキーで登録され Infinity で引かれるので同値。
namespace AppDefine
{
	public enum EventType
	{
		None		= 0,
		Tutorial	= 1,
		Normal		= 2,
		Drop		= 3,
		IP			= 4,
		Villains	= 5,
		Point		= 6,
		Infinity	= 7,
		Particle	= Infinity,
	}
}
