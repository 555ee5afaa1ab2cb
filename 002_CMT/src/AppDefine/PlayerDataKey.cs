// 不足していた定義: PlayerInfo のフラグ番号。GameInfoBase.GetBoolData / SetBoolData が int を取るので定数で持つ。
namespace AppDefine
{
	public static class PlayerDataKey
	{
		public const int AcceptNotification = (int)PlayerInfo.BoolDataIndex.NotificationOn;
	}
}
