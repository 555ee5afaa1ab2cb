// 不足していた定義: フレンド状態 (サーバーの friend_status)。
// FriendListWindow のタブは (int)状態 - 1 で引くので Friend, SNS, Accespt, Request が 1〜4。
// Completed は FriendInfo.IsFriend の判定 (= フレンド成立)、Uncertain は関係なし (申請可能) なのでそれぞれ Friend / None と同値。
namespace AppDefine
{
	public enum FriendStatus
	{
		None		= 0,
		Friend		= 1,
		SNS			= 2,
		Accespt		= 3,
		Request		= 4,
		Completed	= Friend,
		Uncertain	= None,
	}
}
