/// <summary>
/// シーン管理クラスが AppSystemManager から受け取る通知。
/// </summary>
public interface IAppSceneSystemEventListener
{
	/// <summary>シーン読み込み後に一度</summary>
	void OnStartScene();
	/// <summary>次のシーンへ移る前 (画面が覆われてから)</summary>
	void OnQuitScene();
	/// <summary>OnStartScene 後、true になるまで待たれる</summary>
	bool IsSceneInitialized();
	void OnSuspend();
	void OnResume();
	/// <summary>戻るキー。処理したら true</summary>
	bool OnClickBackButton();
}
