// 不足していた定義: シーンごとのフレームレート (AppSystemManager.SceneFPSTable → FpsSetting.ChangeFPS)。値は 1 秒あたりのフレーム数。
public enum FPS_RATE
{
	MEDIUM	= 30,
	HIGH	= 60,
}
