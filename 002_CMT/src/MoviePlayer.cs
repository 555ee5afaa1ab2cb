using UnityEngine;

/// <summary>
/// ムービープレイヤー
/// </summary>
public class MoviePlayer
{
	/// <summary>
	/// ムービー再生
	/// </summary>
	/// <param name="moviePath">ムービーパス(*映像ファイル本体は remove パスにある前提)</param>
	/// <param name="isCancelOk">キャンセルボタンで再生を中断できるか</param>
	/// <param name="scalingMode">表示スケールモード</param>
	/// <returns>ムービーが再生可能なら true</returns>
	public static bool Play(string moviePath, bool isCancelOk = false, FullScreenMovieScalingMode scalingMode = FullScreenMovieScalingMode.AspectFit)
	{
		// A null or empty path returns false without calling the platform player.
		if (string.IsNullOrEmpty(moviePath)) return false;

		if (isCancelOk)
		{
			// CancelOnInput lets a touch end playback; Hidden shows no controls and does not allow
			// skipping.
			return Handheld.PlayFullScreenMovie(moviePath, Color.black, FullScreenMovieControlMode.CancelOnInput, scalingMode);
		}
		else
		{
			return Handheld.PlayFullScreenMovie(moviePath, Color.black, FullScreenMovieControlMode.Hidden, scalingMode);
		}
	}
}
