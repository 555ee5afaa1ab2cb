/*
 * A popup whose OK handler pops it off the stack.
 */
using UnityEngine;

public class PaidGemLimitCautionWindow : PopupWindowBase
{
	public void OnClickOk()
	{
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow();
	}
}
