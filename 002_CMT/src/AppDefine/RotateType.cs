// 不足していた定義: 盤面オブジェクトの向きの数。StageDataLoader は 0 <= viewRotate < MAX を BoardBitType の Rotate 4 方向へ足す。
namespace AppDefine
{
	public enum RotateType
	{
		MAX	= 4,
	}
}
