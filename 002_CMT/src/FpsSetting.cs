using UnityEngine;

/// <summary>
/// フレームレートの切り替え (シーンごとに AppSystemManager から)。
/// </summary>
public class FpsSetting : SingletonBase<FpsSetting>
{
	public void ChangeFPS(FPS_RATE rate)
	{
		Application.targetFrameRate = (int)rate;
	}
}
