/*
 * Popup for when gems run short: Yes opens the gem shop, No pops one window.
 */
using UnityEngine;
using UnityEngine.UI;

public class LackGemWindow : PopupWindowBase
{
	public void OnYes()
	{
		GemPurchaseWindow.ConnectAndOpen(false, true);
	}
	
	public void OnNo()
	{
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
	}
	
	public void OnClose()
	{
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().CloseWindow();
	}
}
