// 不足していた定義: フレンドランキングの表示 (RankingFriendListWindow.OnClickDisplayChange の int 引数)。
namespace AppDefine
{
	public enum RankingDisplayStatus
	{
		Ranking			= 0,
		Compensation	= 1,
	}
}
