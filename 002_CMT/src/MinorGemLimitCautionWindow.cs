/*
 * Caution popup whose OK button pops one window from the popup manager.
 */
using UnityEngine;

public class MinorGemLimitCautionWindow : PopupWindowBase
{
	public void OnClickOk()
	{
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
	}
}
