// 不足していた定義: スペシャルスキルの種類 (SpecialSkillMasterData.skill_kind / ServerSpecialSkillMasterData.type)。
namespace AppDefine
{
	public enum SpecialSkillKind
	{
		TurnUp	= 1,
		ScoreUp	= 2,
	}
}
