/*
 * Exclusive button that opens the purchase history window and passes its serialized flag along.
 */
using UnityEngine;

public class PurchaseHistoryButton : ExclusionButton
{
    [SerializeField]
    [Header("このボタンがウィンドウ上にある場合、購入ウィンドウを閉じたときに戻ってくるか")]
    private bool m_IsCashWindow;

    public void OnTransition()
    {
        PurchaseHistoryWindow.ConnectAndOpen(m_IsCashWindow);
    }
}
