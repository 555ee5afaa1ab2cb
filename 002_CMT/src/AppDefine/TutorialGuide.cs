// 不足していた定義: チュートリアルガイドの id (tutorial_guide の tutorial_id)。0 が初期値 (TutorialGuideWindow のコメント)。
namespace AppDefine
{
	public enum TutorialGuide
	{
		None						= 0,
		SkillFirstGrow				= 1,
		StageStartFirstIntroduction	= 2,
	}
}
