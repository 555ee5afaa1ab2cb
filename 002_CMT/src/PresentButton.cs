/*
 * Button that opens the present box popup, either pushed onto the window stack or opened without
 * clearing the window log.
 */
using UnityEngine;

public class PresentButton : ExclusionButton
{
    [SerializeField, Header("このボタンがウィンドウ上にある場合、購入ウィンドウを閉じたときに戻ってくるか")]
    private bool m_IsCashWindow = false;

    /// <summary>
    /// プレゼントボックス (MailInfo) を開く。ウィンドウ上のボタンなら積んで、閉じたらそのウィンドウに戻る
    /// </summary>
    public void OnTransition()
    {
        // The dictionary is emptied so the present box gets no parameters left over from another
        // window.
        PopupWindowManager.TempInitParam.Clear();
        // When the button sits on a window, the present box is pushed so going back returns to
        // that window; otherwise it opens without clearing the log.
        if (m_IsCashWindow)
        {
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.MailInfo, PopupWindowManager.TempInitParam);
        }
        else
        {
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.MailInfo, PopupWindowManager.TempInitParam);
        }
    }
}
