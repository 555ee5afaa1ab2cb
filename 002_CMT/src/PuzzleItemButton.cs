/*
 * Base button for a puzzle item. A click toggles between using the item through its controller and
 * cancelling it, and the button moves onto the item-use view layer while selected and back to its
 * recorded parent afterwards. When the item count is zero, a click opens a gem purchase
 * confirmation instead. A confirmed purchase spends gems and sends a payment request with retries,
 * then shows the result window and selects the item. Subclasses create the controller in Awake and
 * extend OnSelected and OnFinish.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// パズルアイテムボタン
/// </summary>
public class PuzzleItemButton : ExclusionButton
{
    /// <summary>
    /// Parent and local position captured in Awake; UnFocusChara restores both, so any reparenting
    /// after Awake is undone by it.
    /// </summary>
    protected Transform m_DefaultParent;
    protected Vector3 m_DefaultLocalPosition;
    protected bool m_OnItemView;// パーティーより手前にフォーカスをあてたか
    [SerializeField]
    protected GameObject m_FocusArrow;
    [SerializeField]
    protected Image m_IconImage;
    protected bool m_IsSelectedFlag = false;

    /// <summary>
    /// Kept from OpenItemShopWindow so that MakePayment can re-enable touch on it after the last
    /// failed attempt.
    /// </summary>
    private PopupWindowBase m_PurchaseConfirmWindow = null;

    /// <summary>
    /// コントローラ参照
    /// </summary>
    protected PuzzleItemBase m_ItemController;
    public PuzzleItemBase ItemController { get { return m_ItemController; } }

    /// <summary>
    /// 押下条件
    /// </summary>
    public override bool IsActive
    {
        // False without a controller, otherwise the base condition combined with the controller
        // not being locked.
        get
        {
            if (ItemController == null)
            {
                return false;
            }
            return base.IsActive && !ItemController.IsLocked;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        m_DefaultParent = this.gameObject.transform.parent;
        m_DefaultLocalPosition = gameObject.transform.localPosition;
    }

    /// <summary>
    /// 色更新
    /// </summary>
    /// <param name="color"></param>
    protected override void UpdateColor(Color color)
    {
        base.UpdateColor(color);
        if (m_IconImage != null)
        {
            m_IconImage.color = color;
        }
    }


    #region public method

    /// <summary>
    /// アイテムビュー用の階層に付け替える
    /// </summary>
    public virtual void SetItemViewLayer()
    {
        // Guarded by m_OnItemView so that a second call does not reparent again.
        if (m_OnItemView)
        {
            return;
        }
        m_OnItemView = true;

        // ChangeObjectParent keeps local values, so the world position is saved and reapplied to
        // keep the button in place on screen; index 1 picks the second view parent, or the view
        // root if there is none.
        Vector3 worldPos = gameObject.transform.position;
        ItemUsedView.ChangeObjectParent(gameObject.transform, 1);
        gameObject.transform.position = worldPos;
    }

    /// <summary>
    /// フォーカスを戻す
    /// </summary>
    public virtual void UnFocusChara()
    {
        if (!m_OnItemView)
        {
            return;
        }
        m_OnItemView = false;

        // Reattached at the Awake-time local position rather than at the current world position.
        gameObject.transform.SetParent(m_DefaultParent, false);
        gameObject.transform.localPosition = m_DefaultLocalPosition;
    }

    /// <summary>
    /// 矢印表示
    /// </summary>
    public void ShowFocusArrow()
    {
        if (m_FocusArrow != null)
        {
            m_FocusArrow.SetActive(true);
        }
    }

    /// <summary>
    /// 矢印非表示
    /// </summary>
    public void HideFocusArrow()
    {
        if (m_FocusArrow != null)
        {
            m_FocusArrow.SetActive(false);
        }
    }

    #endregion


    /// <summary>
    /// 所持数取得
    /// </summary>
    /// <returns></returns>
    public int GetNum()
    {
        if (ItemController == null)
        {
            return 0;
        }
        return ItemController.Value;
    }

    /// <summary>
    /// Usable clicks alternate, first use and then cancel; a controller that is not usable blocks
    /// the click, and a null controller falls through to OnSelected, which then does nothing.
    /// </summary>
    public void OnClickForItemUsed()
    {
        if (m_ItemController != null && !m_ItemController.IsEnableUsed)
        {
            return;
        }

        if (!m_IsSelectedFlag)
        {
            OnSelected();
        }
        else
        {
            OnCanceled();
        }
    }

    /// <summary>
    /// アイテム使用
    /// </summary>
    protected virtual void OnSelected()
    {
        if (m_ItemController == null)
        {
            return;
        }

        // With none owned the shop window opens instead, and the selection flag stays false, so
        // the next click tries again.
        if (m_ItemController.Value == 0)
        {
            OpenItemShopWindow();
            return;
        }

        // Set before Use so that a click during use goes to OnCanceled.
        m_IsSelectedFlag = true;

        SetItemViewLayer();
        m_ItemController.Use(this);

    }

    /// <summary>
    /// 購入した場合のコールバック
    /// </summary>
    private void OnPurchaseResultEnd()
    {
        // Closes the result window first; for SkillMax, selection waits in a coroutine until no
        // window remains, while other items are selected at once.
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().CloseWindow();
        if (ItemController.ItemKind == ItemInfo.PuzzleItemIndex.SkillMax)
        {
            // ウィンドウを全て閉じ切ってから自動付与発動
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(OnWaitEndWindowAndSelected());
        }
        else
        {
            OnSelected();
        }      
    }

    /// <summary>
    /// ウィンドウが閉じるのを待ってアイテムを使用
    /// </summary>
    /// <returns></returns>
    private IEnumerator OnWaitEndWindowAndSelected()
    {
        // Polls once per frame.
        while (SingletonMonoBehaviour<PopupWindowManager>.GetInstance().IsExistAnyWindow())
        {
            yield return null;
        }

        OnSelected();
    }

    /// <summary>
    /// 発動キャンセル
    /// </summary>
    protected virtual void OnCanceled()
    {
        if (m_ItemController != null)
        {
            m_ItemController.Cancel();
        }

        OnFinish();
    }

    /// <summary>
    /// 終了
    /// </summary>
    public virtual void OnFinish()
    {
        UnFocusChara();
        m_IsSelectedFlag = false;
    }

    /// <summary>
    /// ジェムを消費したアイテム購入のウィンドウを開く
    /// </summary>
    protected void OpenItemShopWindow()
    {
        // Each step below returns without opening anything when the shop data, the puzzle shop
        // list or a matching entry is missing.
        ShopData shopData = (ShopData)(SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.item_shop_data]);
        if (shopData == null)
        {
            return;
        }

        List<ShopItemData> vender = shopData.FetchShopItems(ShopID.PuzzleShop);
        if (vender == null || vender.Count <= 0)
        {
            return;
        }
        // The item kind is shifted up by one before conversion, so an ItemKind of value 0 is
        // looked up as PuzzleItemKind 1; its obj_kind and obj_id then select the shop entry, and
        // the first match is used.
        ClientServerEnumBinder itemKind = ClientServerEnumConversion.Convert(((AppDefine.PuzzleItemKind)((int)m_ItemController.ItemKind + 1)));
        List<ShopItemData> itemData = vender.Where(x => x.obj_kind == itemKind.obj_kind && x.obj_id == itemKind.obj_id).ToList();
        if (itemData == null || itemData.Count <= 0)
        {
            return;
        }
        ShopItemData shopItemData = itemData[0];
        if (shopItemData == null)
        {
            return;
        }

        Action<object> action = new Action<object>(OnUseGemToItem);

        // Shared static parameter set, cleared so that nothing from an earlier window remains; key
        // 0 is the shop item, key 1 the object kind, and key 2 the callback run on confirmation.
        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(0, shopItemData);
        PopupWindowManager.TempInitParam.Add(1, ObjKind.Item);
        PopupWindowManager.TempInitParam.Add(2, action);
        m_PurchaseConfirmWindow = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.PurchaseConfirm
                                                                                                    , PopupWindowManager.TempInitParam
                                                                                                    , PopupWindowManager.WindowBackType.Default);
    }

    /// <summary>
    /// ジェムを消費してアイテムを購入する
    /// </summary>
    private void OnUseGemToItem(object data)
    {
        // The confirmation window hands back the shop item; when UseGem returns false, nothing
        // further happens.
        ShopItemData shpDat = (ShopItemData)data;
        if (SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.UseGem(shpDat.purchase_value, true) == false)
        {
        }
        else
        {
            // Payment starts with attempt counter 0.
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(MakePayment(shpDat, 0));
        }
    }

    /// <summary>
    /// アイテム購入確認のウィンドウ内でアイテムを購入する
    /// </summary>
    private IEnumerator MakePayment(ShopItemData data, int time)
    {
        Connections connection = new Connections();
        // Requests one unit of the item, then waits while the API manager is busy, checking every
        // CONNECTION_WAIT seconds, plus one frame more.
        int packetNumber = connection.PaymentItem(data.id, 1 /*count*/, false, 0);

        while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)      // 通信を待つ
        {
            yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
        }
        yield return new WaitForEndOfFrame();
        connection = null;

        // A cancelled packet ends the coroutine with no retry and no window change.
        if (HTTP.PacketCanceled(packetNumber))
        {
            yield break;
        }

        // A failure retries in a new coroutine with the counter raised by one, so attempts run
        // with 0, 1 and 2; after the third failure, touch is re-enabled on the confirmation window
        // and retries stop.
        if (!HTTP.PacketSuccession(packetNumber))
        {
            if (time >= 2)
            {
                if (m_PurchaseConfirmWindow != null)
                {
                    m_PurchaseConfirmWindow.SetTouchEnable(true);
                }
                yield break;
            }
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(MakePayment(data, ++time));
        }
        else
        {
            // On success the result window gets OnPurchaseResultEnd as key 2, which closes the
            // window and selects the purchased item.
            PopupWindowManager.TempInitParam.Clear();
            PopupWindowManager.TempInitParam.Add(0, data);
            PopupWindowManager.TempInitParam.Add(1, data.obj_kind);
            PopupWindowManager.TempInitParam.Add(2, new Action(OnPurchaseResultEnd));
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.PurchaseResult, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
        }
    }
}
