/// <summary>
/// コンティニューで回復するもの(ビット番号、BitFlag で重ねて持つ)
/// </summary>
public static class Continue
{
	public enum ContinueFlag
	{
		Turn = 0,		// 手数
		Time = 1,		// 制限時間
		Deadbom = 2,	// デッドボムのターン
	}
}
