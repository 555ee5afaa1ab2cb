/*
 * Yes/no popup: Yes opens the life purchase confirmation with the normal purchase info, and No
 * calls PopWindow with 1.
 */
using UnityEngine;

public class LackLifeWindow : PopupWindowBase
{
	public LackLifeWindow()
	{

	}

	public void OnYes()
	{
		// TempInitParam is shared, so it is cleared before this window's keys are added.
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(LifePurchaseConfirmWindow.InitParameter.PurchaseInfo, LifePurchaseInfo.NormalInfo);
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.LifePurchaseConfirm, PopupWindowManager.TempInitParam);
	}
	public void OnNo()
	{
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
	}
}
