/*
 * A button that opens the VIP shop confirm popup. Each frame it disables its touch once a VIP end
 * date is present. m_IsCashWindow chooses between pushing the popup and opening it without
 * clearing the log.
 */
using UnityEngine;

public class VipPlusButton : ExclusionButton
{
    [SerializeField, Header("このボタンがウィンドウ上にある場合、購入ウィンドウを閉じたときに戻ってくるか")]
    private bool m_IsCashWindow = false;

    bool m_IsVip = false;

    private void Update()
    {
        var instance = VipShopInfo.m_VipEndDate;
        // VIP is taken as a non-empty end date.
        var isV = !string.IsNullOrEmpty(instance);

        // 中途でVip状態になったか為の処理
        if (isV != m_IsVip)
        {
            // Touch changes only when the state flips. A user who starts without VIP matches the
            // initial false, so touch is left as it was.
            m_IsVip = isV;

            SetTouchActive(!isV);
        }
    }

    public void OnVipPlusButton()
    {
        if (m_IsCashWindow)
        {
            // TempInitParam is passed as it stands, without being cleared.
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.VipShopConfirm, PopupWindowManager.TempInitParam);
        }
        else
        {
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.VipShopConfirm, PopupWindowManager.TempInitParam);
        }
    }
}
