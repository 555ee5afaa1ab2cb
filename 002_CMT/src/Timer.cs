using UnityEngine;

/// <summary>
/// タイマークラス.
/// </summary>
public class Timer {
	/// <summary>Start()関数実行した時の経過時間が記録される.</summary>
	private static float		startTime;		//計測開始時間
	/// <summary>Stop()関数実行した時に算出した経過時間が保持される変数</summary>
	private static float 		elapesedTime;	//経過時間
	
	/// <summary>
	/// 測定開始.
	/// </summary>
	public static void Start() {
		// Real time is used, so the measurement is not affected by Time.timeScale.
		startTime = Time.realtimeSinceStartup;
		elapesedTime = 0.0f;
	}
	/// <summary>
	/// 測定停止.
	/// </summary>
	public static void Stop() {
		// The fields are static, so overlapping measurements overwrite each other.
		elapesedTime = Time.realtimeSinceStartup - startTime;
	}

	/// <summary>
	/// 測定した時間を表示する.
	/// </summary>
	public static void Show() {
		// The value is in seconds, for example 0.25 shows as "0.25秒".
		string txt = elapesedTime + "秒";
		NotificationUtil.ShowNotification (txt, NotificationUtil.NotificationView.SCENE);
	}
}
