/*
 * Confirmation popup for a VIP purchase. Init takes a VipShopInfo from key 2 and writes its
 * purchase value into the confirmation body text, and No pops the window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VipShopConfirmWindow : PopupWindowBase
{
    public class InitParameter : BaseParameter
    {
        public const int PurchaseInfo = 2;
    }

    private VipShopInfo m_PurchaseInfo;

    public override void Init(Dictionary<int, object> initData)
    {
        base.Init(initData);

        if (initData == null)
        {
            return;
        }

        if (initData.ContainsKey((int)InitParameter.PurchaseInfo))
        {
            // The value under key 2 must be a boxed VipShopInfo; the cast to the struct throws for
            // any other type, including null.
            SetPurchaseInfo((VipShopInfo)initData[(int)InitParameter.PurchaseInfo]);
        }
    }

    private void SetPurchaseInfo(VipShopInfo info)
    {
        m_PurchaseInfo = info;
        // Fills placeholder {0} of the confirmation message with m_PurchaseValue.
        SetBodyText(string.Format(SystemTextManager.GetText(SystemTextManager.Keywords.msg_vip_purchase_confirm), info.m_PurchaseValue));
    }

    public void OnYes()
    {

    }

    public void OnNo()
    {
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow((int)(PopupWindowManager.WindowBackType.Menu));
    }
}

public struct VipShopInfo
{
    /// <summary>
    /// 604800 seconds is 7 days (7 × 86400).
    /// </summary>
    public const long VIP_LIMIT_SECONDS = 604800L;

    public int m_PurchaseId;
    public int m_PurchaseNum;
    public int m_PurchaseValue;
    public string m_PurchaseEndDate;

    public static string m_VipEndDate = null;
    /// <summary>
    /// Each get returns a new zero-initialized struct, so nothing assigned through it is kept.
    /// </summary>
    public static VipShopInfo Data
    {
        get
        {
            return new VipShopInfo();
        }
    }
}
