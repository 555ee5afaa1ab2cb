// 不足していた定義: フレンドの種別 (FriendInfo.friend_kind_status の値)。SNSType と同じ番号。
namespace AppDefine
{
	public enum FriendType
	{
		Facebook	= 1,
		Twitter		= 2,
	}
}
