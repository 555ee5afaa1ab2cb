/// <summary>
/// データ移行ボタン(ゲーム中のSETTING画面の　データ移行ボタン)
/// </summary>
public class DataInheritButton : ExclusionButton {
	/// <summary>
	/// ボタン押した時の処理
	/// </summary>
	public void OnDataInherit()
	{
		// Touch input is turned off around the OpenWindow call for the data-transfer popup and
		// turned back on as soon as that call returns. No callback is passed.
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().TouchEventOff();
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.DataTransfer, null, PopupWindowManager.WindowBackType.Default);
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().TouchEventOn();
	}
}
