// 不足していた定義: プレイヤーアイコンの出どころ (PlayerIconViewer)。
namespace AppDefine
{
	public enum UserIconType
	{
		None		= 0,
		Appli		= 1,
		Twitter		= 2,
		Facebook	= 3,
	}
}
