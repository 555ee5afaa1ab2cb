/*
 * Shop popup with three tabbed views: item, gem and card. Init reads the back kind, the starting
 * tab and a close callback from the parameter dictionary, then schedules an end-of-frame coroutine
 * that shows the starting tab. Open first runs a coroutine that refetches the item and gem shop
 * lists when the update schedule marks them as due, retrying each fetch until its packet succeeds.
 * Only after that does it refresh the sale icons, item counts, gem list and gem total, and call
 * the base Open. A tab change moves the selected view's parent on screen, moves the others far to
 * the left, and prepares or deletes each view's contents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class ShopMainWindow : PopupWindowBase
{
    /// <summary>
    /// Tab shown by ConnectShopInfo; it is Item unless init key 3 gives a value in range.
    /// </summary>
    private ViewMode m_DefaultViewMode;
    /// <summary>
    /// Init dictionary keys read by Init: 2 is the back kind, 3 is the default view and 4 is the
    /// close callback.
    /// </summary>
    public class InitParameter : BaseParameter
    {
        public const int BackKind = 2;
        public const int DefaultView = 3;
        public const int CB = 4;
    }
    
    public enum BackKind
    {
        PopWindow,
    }

    public enum ViewMode
    {
        None = -1,
        Item,
        Gem,
        Card,
        Max,
    }

    /// <summary>
    /// Static, so a value set by one window persists, and a later Init that omits key 2 keeps the
    /// previous value.
    /// </summary>
    public static BackKind m_BackKind { private get; set; }
    /// <summary>
    /// None until the first tab change, so ChangeViewMode never skips the first call and the
    /// maintenance redirect does not apply to it.
    /// </summary>
    private ViewMode m_SelectViewMode = ViewMode.None;
    [SerializeField]
    private Transform[] m_ViewParents = new Transform[(int)ViewMode.Max];
    [SerializeField]
    private ExclusionButton[] m_TabButtons = new ExclusionButton[(int)ViewMode.Max];
    [SerializeField]
    private GameObject[] m_TabBacks = new GameObject[(int)ViewMode.Max];
    [SerializeField]
    private ItemShopView m_ItemShopView;
    [SerializeField]
    private VillainsShopView m_VillainsView;
    [SerializeField]
    private GemShopView m_GemShopView;
    [SerializeField]
    private CardShopView m_CardShopView;

    [SerializeField]
    private GameObject m_HeartSaleIcon;
    [SerializeField]
    private GameObject m_GemSaleIcon;

	[SerializeField]
    private NumberViewer m_GemTotalNum;

    /// <summary>
    /// Optional action from init key 4; when set, OnBack calls it once instead of popping the
    /// window.
    /// </summary>
    protected NoParameterDel OnCloseCallback;

    public override void Init(Dictionary<int, object> initData)
    {
        base.Init(initData);

        // With no parameters, the method returns before the shop coroutine is registered, so no
        // tab is shown by Init.
        if (initData == null)
        {
            return;
        }

        if (initData.ContainsKey((int)InitParameter.BackKind))
        {
            m_BackKind = (BackKind)(initData[(int)InitParameter.BackKind]);
        }

        m_DefaultViewMode = ViewMode.Item;
        if (initData.ContainsKey((int)InitParameter.DefaultView))
        {
            int modeInt = (int)(initData[(int)InitParameter.DefaultView]);
			// Example: 3 (Max) or -1 falls back to Item (0), while 1 selects Gem.
			if (modeInt < 0 || modeInt >= (int)ViewMode.Max)
			{
                modeInt = (int)ViewMode.Item;
			}
            m_DefaultViewMode = (ViewMode)(modeInt);
        }

        // Cleared here and set again by ConnectShopInfo just before the first tab is shown.
        m_IsPrepared = false;

        // Registered on the app-wide AppSystemManager rather than started on this component; the
        // default tab appears at the end of the frame.
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(ConnectShopInfo());

        if (m_CardShopView != null)
        {
            m_CardShopView.Init();
        }

        if (initData.ContainsKey((int)InitParameter.CB))
        {
            OnCloseCallback = (NoParameterDel)(initData[(int)InitParameter.CB]);
        }
    }

    private IEnumerator ConnectShopInfo()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        yield return wait;

        m_IsPrepared = true;
        ChangeViewMode(m_DefaultViewMode);
    }

    /// <summary>
    /// Each block runs only when the schedule marks that API as due. It fetches, polls every
    /// CONNECTION_WAIT seconds while ApiDataManager is busy, waits one more frame end, and then
    /// checks the packet. A failure repeats the fetch with no limit, so the callback runs only
    /// after every due list has been fetched successfully.
    /// </summary>
    private IEnumerator CheckShopUpdate(System.Action callback)
    {
        if (ApiUpdateScheduleMasterData.IsNeedUpdateApi(AppDefine.ApiDefine.payment_list_item))
        {
            bool success = false;
            do
            {
                success = false;
                Connections connection = new Connections();
                int packetNumber = connection.FetchShopItems(0, null);

                while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
                {
                    yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
                }

                yield return new WaitForEndOfFrame();

                connection = null;
                success = HTTP.PacketSuccession(packetNumber);
            } while (!success);

            // Marked up to date only after a successful fetch, so later opens skip this fetch
            // until the schedule marks it as due again.
            ApiUpdateScheduleMasterData.SetUpdateStateUntilCurrentTime(AppDefine.ApiDefine.payment_list_item, true);
        }
        if (ApiUpdateScheduleMasterData.IsNeedUpdateApi(AppDefine.ApiDefine.payment_list_gem))
        {
            bool success = false;
            do
            {
                success = false;
                Connections connection = new Connections();
                int packetNumber = connection.FetchGemsShop();

                while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
                {
                    yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
                }

                yield return new WaitForEndOfFrame();

                connection = null;
                success = HTTP.PacketSuccession(packetNumber);
            } while (!success);

            ApiUpdateScheduleMasterData.SetUpdateStateUntilCurrentTime(AppDefine.ApiDefine.payment_list_gem, true);
        }

        if( callback != null )
        {
            callback();
        }
    }

    public override void Open(bool isFast = false)
    {
        // Everything in the callback, base.Open included, waits for the shop coroutine, so the
        // window opens only after any due lists have loaded.
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(CheckShopUpdate(() =>
        {
            SetHeartSaleIconState();

            if (m_ItemShopView != null)
            {
                m_ItemShopView.UpdateHeartDisplay();
                m_ItemShopView.UpdateShovelDisplay();
                m_ItemShopView.UpdatePickelDisplay();
            }
                        
            SetGemSaleState();
            // The gem list is rebuilt only while the gem tab is active, but OpenUpdate runs
            // whenever the gem view exists.
            if (m_GemShopView != null && m_SelectViewMode == ViewMode.Gem)
            {
                m_GemShopView.UpdateList();
            }
            if (m_GemShopView != null)
            {
                m_GemShopView.OpenUpdate();
            }

			// The gem total is updated only once user info is present in the API data.
			if (m_GemTotalNum != null && SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.user_info))
			{
                UserInfo userInfo = (UserInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info];
                m_GemTotalNum.SetValue(userInfo.totalGem, false, false);				
			}

            base.Open(isFast);

            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(HoldScroll());
        }));
    }

    public override void Close(bool isFast = false)
    {
        base.Close(isFast);
        // Close starts HoldScroll on this component, while Open registers it with the app manager.
        StartCoroutine(HoldScroll());
    }

	/// <summary>
	/// Each frame while the base animation flag stays set, this resets the card view's scroll
	/// position; it ends when the flag clears. It exits at once if neither the gem view nor the
	/// card view exists.
	/// </summary>
	private IEnumerator HoldScroll()
	{
        if (m_GemShopView == null && m_CardShopView == null)
		{
            yield break;
		}
        while (mAnimationFlag)
		{
            if (m_CardShopView != null)
			{
                m_CardShopView.ResetScrollPosition();
			}
            yield return null;
		}
	}

    /// <summary>
    /// The int from the tab button is cast without a check; 0, 1 and 2 select Item, Gem and Card.
    /// </summary>
    public void OnChangeViewMode(int mode)
    {
        ChangeViewMode((ViewMode)mode);
    }

    private void ChangeViewMode(ViewMode mode)
    {
        if (m_SelectViewMode == mode) return;

        // In purchase maintenance mode, every change after the first is forced to Item and a
        // maintenance popup is shown. Example: clicking Gem while on Card lands on Item; clicking
        // Gem while on Item prepares Item again.
        if (SingletonDontDestroyMonoBehaviour<HTTP>.GetInstance().PurchaseMaintenanceMode && m_SelectViewMode != ViewMode.None)
        {
            m_SelectViewMode = ViewMode.Item;
            mode = m_SelectViewMode;
            GemPurchaseWindow.PayingMaintenancePopup();
        }

        m_SelectViewMode = mode;

        // The selected view's parent moves to x 0, its button becomes untouchable and its back is
        // shown. Every other parent moves to x -9999, with a touchable button and a hidden back.
        for (int i = 0, count = m_ViewParents.Length; i < count; i++)
        {
            if ((int)mode == i)
            {
                if (m_ViewParents[i] != null)
                {
                    Vector3 localPosition = m_ViewParents[i].localPosition;
                    localPosition.x = 0.0f;
                    m_ViewParents[i].localPosition = localPosition;
                }

                if (m_TabButtons[i] != null)
                {
                    m_TabButtons[i].SetTouchActive(false);
                }
                if (m_TabBacks[i] != null)
                {
                    m_TabBacks[i].SetActive(true);
                }
            }
            else
            {
                if (m_ViewParents[i] != null)
                {
                    Vector3 localPosition = m_ViewParents[i].localPosition;
                    localPosition.x = -9999.0f;
                    m_ViewParents[i].localPosition = localPosition;
                }

                if (m_TabButtons[i] != null)
                {
                    m_TabButtons[i].SetTouchActive(true);
                }
                if (m_TabBacks[i] != null)
                {
                    m_TabBacks[i].SetActive(false);
                }
            }
        }

        // Only the selected view is prepared; Delete is called on the others whether or not they
        // were showing.
        if (m_ItemShopView != null)
        {
            if (mode == ViewMode.Item)
            {
                m_ItemShopView.Prepare();
            }
            else
            {
                m_ItemShopView.Delete();
            }
        }

        if (m_GemShopView != null)
        {
            if (mode == ViewMode.Gem)
            {
                m_GemShopView.Prepare();
            }
            else
            {
                m_GemShopView.Delete();
            }
        }

        if (m_CardShopView != null)
        {
            if (mode == ViewMode.Card)
            {
                m_CardShopView.Prepare();
            }
            else
            {
                m_CardShopView.Delete();
            }
        }
    }

    /// <summary>
    /// Shows the heart sale icon only when the lowest-id heart item in the normal shop has sale
    /// type Sale. Example: heart items with ids 5 and 3, where id 3 is Sale, turn the icon on.
    /// </summary>
    private void SetHeartSaleIconState()
    {
        if (m_HeartSaleIcon == null)
        {
            return;
        }

        // Hidden first, so every early return leaves the icon off.
        m_HeartSaleIcon.SetActive(false);

        if( !SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey( ApiDataType.item_shop_data ) )
        {
            return;
        }

        ShopData shopData = (ShopData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.item_shop_data];
        if (shopData == null)
        {
            return;
        }

        List<ShopItemData> itemsDataList = shopData.FetchShopItems(ShopID.NormalShop);

        List<ShopItemData> dataList = itemsDataList.FindAll(t => t.obj_id == (int)AppDefine.SHOP_LIST_ITEM_TYPE.HEART);
        if (dataList == null || dataList.Count <= 0)
        {
            return;
        }

        // Min needs a non-empty list, which the count check above ensures.
        int minId = dataList.Min(t => t.id);

        ShopItemData itemData = dataList.Find(t => t.id == minId);
        if (itemData == null)
        {
            return;
        }

        switch ((AppDefine.SALETYPE)itemData.sale_type)
        {
            case AppDefine.SALETYPE.None:
                break;
            case AppDefine.SALETYPE.Sale:
                m_HeartSaleIcon.SetActive(true);
                break;
            case AppDefine.SALETYPE.Extra:
                break;
        }
    }

    /// <summary>
    /// Checks the first gem entry with a nonzero sale type. The icon shows only if that entry is
    /// Sale, so an earlier Extra entry keeps it hidden even when a later entry is Sale.
    /// </summary>
    private void SetGemSaleState()
    {
        if (m_GemSaleIcon == null)
        {
            return;
        }

        m_GemSaleIcon.SetActive(false);

        if (!SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.gem_shop_data))
        {
            return;
        }

        List<ShopGemData> gemDataList = (List<ShopGemData>)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.gem_shop_data];
        if (gemDataList == null)
        {
            return;
        }

        ShopGemData itemData = gemDataList.Find(l => l.sale_type != 0);
        AppDefine.SALETYPE saleType = AppDefine.SALETYPE.None;
        if (itemData != null)
        {
            saleType = (AppDefine.SALETYPE)itemData.sale_type;
        }

        switch (saleType)
        {
            case AppDefine.SALETYPE.None:
                break;
            case AppDefine.SALETYPE.Sale:
                m_GemSaleIcon.SetActive(true);
                break;
            case AppDefine.SALETYPE.Extra:
                break;
        }
    }

    public void OnBack()
    {
        // PopWindow is the only back kind. A set callback runs once and is then cleared, so the
        // next back press pops the window.
        switch (m_BackKind)
        {
            case BackKind.PopWindow:
                if (OnCloseCallback != null)
                {
                    OnCloseCallback();
                    OnCloseCallback = null;
                }
                else
                {
                    SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow((int)(PopupWindowManager.WindowBackType.Menu));
                }
                break;
        }
    }

    /// <summary>
    /// Opens the tokushoho URL, bound through UrlHelper.DefaultBind, in a web view with key 0
    /// (title) and key 2 (URL).
    /// </summary>
    public void OnTransaction()
    {
        string url = UrlMasterData.Data.tokushoho;

        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.specifiedtrading));
        PopupWindowManager.TempInitParam.Add(2, UrlHelper.DefaultBind(url));
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.WebView, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
    }

    /// <summary>
    /// Same flow as OnTransaction, using the settlement URL and the fund settlement title.
    /// </summary>
    public void OnFundSettlement()
    {
        string url = UrlMasterData.Data.settlement;

        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.fundsettlement));
        PopupWindowManager.TempInitParam.Add(2, UrlHelper.DefaultBind(url));
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.WebView, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
    }

}
