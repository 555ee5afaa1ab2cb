/// <summary>
/// タイトルへ戻る (ホームボタン、メインメニュー)。
/// </summary>
public static class TitleSceneUtils
{
	/// <summary>開いているウィンドウを閉じてタイトルシーンへ切り替える</summary>
	public static void ReturnTitle()
	{
		// A window is closed only when a PopupWindowManager exists, so this also works in scenes
		// that have none.
		if (SingletonMonoBehaviour<PopupWindowManager>.IsExist)
		{
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().CloseWindow();
		}
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().ChangeScene(AppSystemManager.SceneId.Title);
	}
}
