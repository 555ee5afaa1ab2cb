/*
 * Shows the gem shop and runs gem purchases. Prepare resets the endless list and starts a
 * coroutine that first consumes unreflected purchases, then waits until the purchase manager is
 * idle and fills the list from gem_shop_data. Selecting an entry opens a confirm popup through
 * OnPurchase. Its OK calls OnPurchaseConfirm, which makes a server round trip and then either
 * shows maintenance or starts the payment. OnEndPayment then shows a result or an error popup. The
 * stored confirm window is shared across these steps so its touch can be re-enabled on failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GemShopView : MonoBehaviour
{
    [SerializeField]
    private GameObject _nodePrefab;

    [SerializeField]
    private GemSelectEndlessList m_GemSelectEndlessList;

    /// <summary>
    /// スクロール位置.
    /// </summary>
    private float _currentScrollPosition;

    /// <summary>
    /// Set by OnPurchase. The error paths of OnPurchaseConfirm and OnEndPayment use it, so
    /// OnPurchase must run first.
    /// </summary>
    private PopupWindowBase _purchaseConfirmWindow;

    public void Prepare()
    {
        if (m_GemSelectEndlessList != null)
        {
            m_GemSelectEndlessList.Init(null);
        }

        StartCoroutine(UpdateProductInfo());
    }

    public void Delete()
    {
        if (m_GemSelectEndlessList != null)
        {
            m_GemSelectEndlessList.ClearAllItem();
        }
    }

    private IEnumerator UpdateProductInfo()
    {
        var fpm = SingletonMonoBehaviour<FMPurchaseManager>.GetInstance();

        // Unreflected items are consumed before the wait. The loop then checks again every frame
        // until the manager is neither initializing nor busy.
        fpm.ConsumeUnReflectItem();

        while (fpm.Initializing || fpm.IsBusy)
        {
            yield return null;
        }

        UpdateList();
    }

    /// <summary>
    /// 一覧更新.
    /// </summary>
    public void UpdateList()
    {
        // The list is cleared even when there is no gem data, so a missing key leaves it empty.
        if (m_GemSelectEndlessList != null)
        {
            m_GemSelectEndlessList.ClearAllItem();
        }

        if (SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.gem_shop_data))
        {
            if (m_GemSelectEndlessList != null)
            {
                // The stored value must be a List<ShopGemData>, or the cast throws.
                m_GemSelectEndlessList.ClearAndAddDatas((List<ShopGemData>)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.gem_shop_data], OnPurchase);
            }
        }
    }

    public void OpenUpdate()
    {
        if (m_GemSelectEndlessList != null)
        {
            m_GemSelectEndlessList.CheckOverNumAndPaymentLimit();
        }

    }

    /// <summary>
    /// ショップ情報取得.
    /// </summary>
    private IEnumerator FetchShopGems()
    {
        var connection = new Connections();
        var packetNumber = connection.FetchGemsShop();
        while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
        {
            yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
        }
        yield return new WaitForEndOfFrame();
        connection = null;

        if (HTTP.PacketCanceled(packetNumber))
        {
            yield break;
        }

        if (!HTTP.PacketSuccession(packetNumber))
        {
            yield return StartCoroutine(FetchShopGems());
        }
        yield break;
    }

    /// <summary>
    /// 購入.
    /// </summary>
    private void OnPurchase(ShopGemData info, bool isOpenPush)
    {
        Action<object> onDecide = this.OnPurchaseConfirm;

        // 初期化値設定
        PopupWindowManager.TempInitParam.Clear();
        // TempInitParam is shared, which is why it is cleared first. Keys 0 to 2 carry the item,
        // the kind and the OK handler to the confirm window.
        PopupWindowManager.TempInitParam.Add(0, info);
        PopupWindowManager.TempInitParam.Add(1, ObjKind.Gem);
        PopupWindowManager.TempInitParam.Add(2, onDecide);

        // isOpenPush chooses between PushWindow and OpenWindowWithoutClearLog.
        if (isOpenPush)
        {
            _purchaseConfirmWindow = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.PurchaseConfirm, PopupWindowManager.TempInitParam);
        }
        else
        {
            _purchaseConfirmWindow = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.PurchaseConfirm, PopupWindowManager.TempInitParam);
        }

    }

    /// <summary>
    /// 購入確認OKを押したときの処理.
    /// </summary>
    private void OnPurchaseConfirm(object data)
    {
        var info = (ShopGemData)data;

        var connection = new Connections();
        // The maintenance flag is read only after this request returns. On an error, the confirm
        // window just becomes touchable again.
        connection.RequestEmpty(new CallbackReceiveOneData<bool>((obj, isError) =>
        {
            if (isError)
            {
                this._purchaseConfirmWindow.SetTouchEnable(true);
                return;
            }

            if (SingletonDontDestroyMonoBehaviour<HTTP>.GetInstance().PurchaseMaintenanceMode)
            {
                string message = SingletonDontDestroyMonoBehaviour<HTTP>.GetInstance().PurchaseMaintenanceDetail;
                PopupWindowManager.TempInitParam.Clear();
                PopupWindowManager.TempInitParam.Add(2, message);
                SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.Maintenance, PopupWindowManager.TempInitParam);
            }
            else
            {
                // The payment coroutine runs on AppSystemManager with 0 as its second argument and
                // reports to OnEndPayment.
                SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(GemPurchaseForMaster.MakePayment(info, 0, this.OnEndPayment));
            }

        }));
    }

    /// <summary>
    /// 購入の終了.
    /// </summary>
    private void OnEndPayment(ShopGemData data, bool isSuceeded, string errorCode, int purchaseResultErrorCode)
    {
        if (isSuceeded)
        {
            // 成功あり
            PopupWindowManager.TempInitParam.Clear();
            // The result popup uses the same keys 0 and 1 as the confirm popup.
            PopupWindowManager.TempInitParam.Add(0, data);
            PopupWindowManager.TempInitParam.Add(1, ObjKind.Gem);
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.PurchaseResult, PopupWindowManager.TempInitParam);
        }
        else
        {
            this._purchaseConfirmWindow.SetTouchEnable(true);
            // 失敗or未処理あり
            // OKウィンドウを開く
            var title = SystemTextManager.GetText(SystemTextManager.Keywords.http_error);
            var message = string.Empty;
            // Code 7 gets a fixed message. Code -1005 also replaces the title. Any other code
            // shows both values, for example errorCode "E1" with state 3 gives "code:E1" and
            // "state:3".
            if (purchaseResultErrorCode == 7)
            {
                message = "購入処理が正常に終了されておりません。\nストアにお問い合わせをお願い致します。";
            }
            else if (purchaseResultErrorCode == -1005)
            {
                title = "購入キャンセル";
                message = "購入をキャンセルしました。";
            }
            else
            {
                message = string.Format("予期せぬエラーが発生しました。\n\ncode:{0}\n\nstate:{1}", errorCode, purchaseResultErrorCode);
            }

            // 初期化値設定
            PopupWindowManager.TempInitParam.Clear();
            PopupWindowManager.TempInitParam.Add(0, title);
            PopupWindowManager.TempInitParam.Add(1, message);
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWithNewLayer(PopupWindowManager.PopupKind.Ok, PopupWindowManager.TempInitParam);
        }
    }
}
