// 不足していた定義: ステージのマップオブジェクト取得状態 (サーバーの object_status、stage_update で送る値)。
namespace AppDefine
{
	public enum MapObjectGetStatus
	{
		None		= 0,
		Normal		= 1,
		Complete	= 2,
	}
}
