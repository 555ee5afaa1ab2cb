/*
 * Button whose OnTransition opens the friend list window through FriendListWindow.ConnectAndOpen.
 * It passes the inspector flag for returning to the current window and the tab to show first.
 */
using UnityEngine;

/// <summary>
/// フレンドボタン。
/// </summary>
public class FriendButton : ExclusionButton
{
    [SerializeField, Header("このボタンがウィンドウ上にある場合、フレンドウィンドウを閉じたときに戻ってくるか")]
    private bool m_IsCashWindow = false;

    [SerializeField, Header("初期表示させるタブ")]
    private AppDefine.FriendStatus InitialDisp = AppDefine.FriendStatus.Friend;

    public void OnTransition()
    {
        FriendListWindow.ConnectAndOpen(m_IsCashWindow, InitialDisp);
    }
}
