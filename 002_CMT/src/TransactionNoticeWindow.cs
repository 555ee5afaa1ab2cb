/*
 * Notice popup whose only action closes it by popping one window.
 */
using UnityEngine;
using UnityEngine.UI;

public class TransactionNoticeWindow : PopupWindowBase {

	public void OnClose()
	{
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
	}
}
