/*
 * Drives a popup that shows one reusable endless list in several views: unclaimed presents,
 * claimed present history, friends to send hearts to, and friend requests to approve. Present
 * views load from the server one page at a time, using the page size as "limit" and a separate
 * offset per view, and cache the result. The views then switch by re-rendering that cache. Init
 * must run first to bind the list and the claim handler, and the first load waits until the open
 * animation ends. Claiming one or all presents clears the history cache and reloads the current
 * unclaimed page, while the page buttons are enabled from counts read out of GamePlayData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MailInfoWindow : PopupWindowBase
{
    /// <summary>
    /// The single list behind every view; each view calls ChangeItem to set the row kind and click
    /// handler before it passes in new data.
    /// </summary>
    [SerializeField]
    private MailEndlessList endlessList;

    [SerializeField]
    private SystemTextSetter presentHistoryText = null;

    [SerializeField]
    private ExclusionButton sendAllHeartButton = null;

    [SerializeField]
    private ExclusionButton toBeforePageButton = null;
    [SerializeField]
    private ExclusionButton toNextPageButton = null;

    /// <summary>
    /// Page size, sent as "limit" and used as the step for both offsets. With 20, the next page
    /// moves an offset from 0 to 20.
    /// </summary>
    [SerializeField, Header("1リストに表示できるプレゼントの数")]
    private int oneTimeGetPresentNum;

    /// <summary>
    /// Start at 0 and change only through the page buttons, in steps of oneTimeGetPresentNum. Each
    /// view keeps its own offset, so switching views does not lose the page.
    /// </summary>
    private int unAcquiredOffsetIndex;
    private int acquiredOffsetIndex;

    /// <summary>
    /// A null cache means not loaded or invalidated. The history toggle fetches acquiredDatas only
    /// when it is null.
    /// </summary>
    private List<PresentInfo> unAcquiredDatas;
    private List<PresentInfo> acquiredDatas;

    private bool isLocalTest;

    [SerializeField, Header("プレゼント受け取り画面でのみ表示されるオブジェクトリスト")]
    private List<GameObject> displayOnlyPresentList;
    [SerializeField, Header("ハート送信画面でのみ表示されるオブジェクトリスト")]
    private List<GameObject> displayOnlyHeartSendList;
    [SerializeField, Header("フレンド承認画面でのみ表示されるオブジェクトリスト")]
    private List<GameObject> displayOnlyApprovalFriendList;

    /// <summary>
    /// Shown only while the unclaimed view is active, and hidden in the history view.
    /// </summary>
    [SerializeField]
    private List<GameObject> btnOnlyInUnAcquiredList;

    /// <summary>
    /// Handed as-is to the endless list by the heart-send and friend-approval tabs.
    /// </summary>
    private List<FriendInfoSer> m_HeartSendFriendInfoSerList = new List<FriendInfoSer>();
    private List<FriendInfoSer> m_ApprovalFriendInfoSerList = new List<FriendInfoSer>();

    /// <summary>
    /// Tab buttons; the selected one gets btn_SelectColor and the others are reset to white.
    /// </summary>
    [SerializeField]
    private List<PopupButton> popupBtns = null;
    [SerializeField]
    private Color btn_SelectColor = Color.white;

    /// <summary>
    /// Cast to int and passed to ChangeItem to pick the row type for each view.
    /// </summary>
    public enum ItemKind
    {
        UnAcquiredPresent,
        AcquiredPresent,
        HeartSend,
        ApprovalFriend,
        Max
    }

    /// <summary>
    /// isShowUnAcquiredList decides which cache, offset and count the paging and refresh code use.
    /// isSortByNew is passed to every RefreshList and is not changed in this class.
    /// </summary>
    private bool isShowUnAcquiredList = true;
    private bool isSortByNew = true;

    /// <summary>
    /// Binds the claim handler and shows the present-tab objects, but defers the server load to
    /// OnOpenAnimationEnd through isFirstOpen.
    /// </summary>
    public override void Init(Dictionary<int, object> initData)
    {
        base.Init(initData);

        isFirstOpen = true;

        this.endlessList.Init(OnClick_GetPresent);

        ChangeActiveOfDisplayObject(true, false, false);

        popupBtns[0].ActiveColor = btn_SelectColor;
    }

    private bool isFirstOpen;

    /// <summary>
    /// Loads only on the first animation end after Init, so later animation ends keep the current
    /// data.
    /// </summary>
    protected override void OnOpenAnimationEnd()
    {
        base.OnOpenAnimationEnd();

        if (isFirstOpen)
        {
            LoadPresentUnAcquiredList();
            isFirstOpen = false;
        }
    }

    /// <summary>
    /// Disables and clears the list and drops the cache before the request, so old rows are not
    /// shown while it runs. On failure it only logs, and the list stays disabled with the cache
    /// left null.
    /// </summary>
    private void LoadPresentUnAcquiredList()
    {
        this.endlessList.enabled = false;
        this.endlessList.ClearAllItem();
        unAcquiredDatas = null;

        // The list and its total count are requested together; the count later decides whether the
        // next-page button is enabled.
        var apiList = new List<AppDefine.ApiDefine>(){
            AppDefine.ApiDefine.present_list,
            AppDefine.ApiDefine.present_count
        };

        Dictionary<string, object> setA = ApiDataManager.RequestParam();
        setA["limit"] = oneTimeGetPresentNum;
        setA["offset"] = unAcquiredOffsetIndex;

        var con = new Connections();
        var status = con.CallTwoAPI(apiList, (List<PresentInfo> _listData, bool isError) =>
        {
            if (_listData == null || isError)
            {
                Debug.LogError("通信失敗 ....");
                return;
            }
            // Copied so later changes to the callback's list do not affect the cache.
            unAcquiredDatas = new List<PresentInfo>(_listData);
            this.endlessList.enabled = true;
            this.endlessList.ChangeItem(OnClick_GetPresent, (int)ItemKind.UnAcquiredPresent);
            this.endlessList.RefreshList(unAcquiredDatas, isShowUnAcquiredList, isSortByNew);
            // Runs after the data arrives so the page buttons use the count from this same
            // request.
            ChangeActiveOfPageMovementButton();
        }, setA);
    }

    /// <summary>
    /// 獲得済みリスト
    /// </summary>
    private void LoadPresentAcquiredList()
    {
        // Mirrors the unclaimed load, but rows are bound with a null click handler, so claimed
        // presents take no action.
        this.endlessList.enabled = false;
        this.endlessList.ClearAllItem();
        acquiredDatas = null;

        var apiList = new List<AppDefine.ApiDefine>(){
            AppDefine.ApiDefine.present_received_list,
            AppDefine.ApiDefine.present_received_count
        };

        Dictionary<string, object> setA = ApiDataManager.RequestParam();
        setA["limit"] = oneTimeGetPresentNum;
        setA["offset"] = acquiredOffsetIndex;

        var con = new Connections();
        var status = con.CallTwoAPI(apiList, (List<PresentInfo> _listData, bool isError) =>
        {
            if (_listData == null || isError)
            {
                Debug.LogError("通信失敗 ....");
                return;
            }
            acquiredDatas = new List<PresentInfo>(_listData);
            this.endlessList.enabled = true;
            this.endlessList.ChangeItem(null, (int)ItemKind.AcquiredPresent);
            this.endlessList.RefreshList(acquiredDatas, isShowUnAcquiredList, isSortByNew);
            ChangeActiveOfPageMovementButton();
        }, setA);
    }

    /// <summary>
    /// 未獲得、獲得済みを切り替え　ボタンクリック
    /// </summary>
    public void OnClick_HistoryList()
    {
        // Switching back to unclaimed reuses the cached list without a request. The history view
        // is fetched only on its first show or after a claim cleared its cache. The label is set
        // to name the view the button will switch to next.
        isShowUnAcquiredList =! isShowUnAcquiredList;

        if (isShowUnAcquiredList)
        {
            this.endlessList.ChangeItem(OnClick_GetPresent, (int)ItemKind.UnAcquiredPresent);
            this.endlessList.RefreshList(unAcquiredDatas, isShowUnAcquiredList, isSortByNew);
            presentHistoryText.Set(SystemTextManager.Keywords.btn_present_history);
            ChangeActiveOfPageMovementButton();
        }
        else
        {
            if (acquiredDatas == null)
            {
                LoadPresentAcquiredList();
            }
            else
            {
                this.endlessList.ChangeItem(null, (int)ItemKind.AcquiredPresent);
                this.endlessList.RefreshList(acquiredDatas, isShowUnAcquiredList, isSortByNew);
                ChangeActiveOfPageMovementButton();
            }
            presentHistoryText.Set(SystemTextManager.Keywords.btn_present_unacquired);
        }

        foreach (var item in btnOnlyInUnAcquiredList)
        {
            item.SetActive(isShowUnAcquiredList);
        }
    }

    /// <summary>
    /// フィルターボタンクリック
    /// </summary>
    public void OnClick_Filter()
    {
        // The filter is applied when the sort window closes, not when it opens.
        PresentSortWindow psw = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.PresentSort) as PresentSortWindow;

        psw.OnClose += () =>
        {
            // Only the unclaimed list is filtered, whichever view is showing, once it has
            // loaded.
            if (unAcquiredDatas == null)
            {
                return;
            }
            // Filter returns a new list and the cache stays whole, so the next load or view switch
            // shows every present again.
            var currentDispDatas = Filter(unAcquiredDatas, psw);
            this.endlessList.RefreshList(currentDispDatas, isShowUnAcquiredList, isSortByNew);
        };
    }

    /// <summary>
    /// 閉じる ポップアップウィンドウ
    /// </summary>
    public void OnClick_Close()
    {
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
    }

    /// <summary>
    /// プレゼントを受け取る
    /// </summary>
    /// <param name="item"></param>
    public void OnClick_GetPresent(EndlessListItem item)
    {
        // This cast holds because the handler is bound only to UnAcquiredPresent rows.
        PresentEndlessItemData data = (PresentEndlessItemData)item.Data;

        //プレゼントを受け取る Callback
        var con = new Connections();
        // Anything other than exactly one result counts as a communication failure. A single
        // result whose flag is false shows the failure dialog instead.
        var iSt = con.PresentList__Receive(data.PresentInfo.id, data.PresentInfo.kind, (List<PresentReceive> result, bool isError) =>
        {
            if (result == null || result.Count != 1 || isError)
            {
                Debug.LogError("通信失敗 ....");
                return;
            }
            if ( ! result[0].result)
            {
                Helper.ShowOkWindow(SystemTextManager.Keywords.present, SystemTextManager.Keywords.present_get_item_failure);
                return;
            }
            // Once the result window closes, the claimed present belongs to the history, so that
            // cache is cleared and the current unclaimed page is reloaded.
            OpenGetOnePresentWindow(result[0], () =>
            {
                acquiredDatas = null; //獲得済みリストキャッシュ削除
                LoadPresentUnAcquiredList();
            });
        });
    }

    /// <summary>
    /// Does nothing until an unclaimed page with at least one present has loaded. The request
    /// carries the same limit and offset as the current page.
    /// </summary>
    public void OnClick_GetAllPresent()
    {
        if (unAcquiredDatas == null || unAcquiredDatas.Count == 0)
        {
            return;
        }

        Dictionary<string, object> setA = ApiDataManager.RequestParam();
        setA["limit"] = oneTimeGetPresentNum;
        setA["offset"] = unAcquiredOffsetIndex;

        var con = new Connections();
        var iSt = con.PresentList__ReceiveAll((List<PresentReceive> result, bool isError) =>
        {
            if (result == null || isError)
            {
                Debug.LogError("通信失敗 ....");
                return;
            }
            // The reload after the window closes is attached inside OpenGetAllPresentWindow.
            OpenGetAllPresentWindow(result, null);

        }, setA);
    }

    private void ReceiveOnePresent(PresentInfo _info)
    {
        var con = new Connections();
        var iSt = con.PresentList__Receive(_info.id, _info.kind, (List<PresentReceive> result, bool isError) =>
        {
            con = null;
            Debug.LogError(result[0].ToString());
        });
    }

    /// <summary>
    /// １つのプレゼントを受け取った時の処理
    /// </summary>
    /// <param name="result"></param>
    /// <param name="onWindowClose"></param>
    private void OpenGetOnePresentWindow(PresentReceive result, NoParameterDel onWindowClose)
    {
        // The claimed present is found in the cached page by id and kind; if several match, the
        // last one wins. With no match, hit stays null, card data is not updated, and null goes to
        // SetData_GetOne.
        PresentGetWindow wnd = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.PresentGet) as PresentGetWindow;
        PresentInfo hit = null;
        foreach (var item in unAcquiredDatas)
        {
            if (result.id == item.id && result.kind == item.kind)
            {
                hit = item;
            }
        }
        // Card growth data is applied only when the present was on the loaded page and the result
        // carries a chara.
        if (hit != null && result.chara != null)
        {
            SingletonBase<CardGrowManager>.GetInstance().AddGrowDataAndUpdateCardData(result.chara);
        }
        wnd.SetData_GetOne(hit);

        wnd.OnClose += onWindowClose;
    }

    /// <summary>
    /// Each result is matched to the first cached present with the same id and kind, and results
    /// with no match are ignored. For example, three results, two true and one false, give 2
    /// successes, 1 failure and isAllSuccess false. Only the successes are shown.
    /// </summary>
    private void OpenGetAllPresentWindow(List<PresentReceive> result, NoParameterDel onWindowClose)
    {
        List<PresentInfo> successData = new List<PresentInfo>();
        List<PresentInfo> failureData = new List<PresentInfo>();

        bool isAllSuccess = true;

        foreach (var item in result)
        {
            foreach (var item2 in unAcquiredDatas)
            {
                if (item.id == item2.id && item.kind == item2.kind)
                {
                    if (item.result)
                    {
                        successData.Add(item2);

                        if (item.chara != null)
                        {
                            SingletonBase<CardGrowManager>.GetInstance().AddGrowDataAndUpdateCardData(item.chara);
                        }
                    }
                    else
                    {
                        failureData.Add(item2);
                    }
                    break;
                }
            }
        }
        if (failureData.Count > 0)
        {
            isAllSuccess = false;
        }

        PresentGetWindow wnd = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.PresentGet) as PresentGetWindow;
        // Passes a copy so the window does not share this method's list.
        wnd.SetData_GetAll(new List<PresentInfo>(successData), isAllSuccess);

        wnd.OnClose += () =>
        {
            acquiredDatas = null; //獲得済みリストキャッシュ削除
            LoadPresentUnAcquiredList();
        };
    }

    /// <summary>
    /// Keeps the presents the sort window accepts, in their original order.
    /// </summary>
    private List<PresentInfo> Filter(List<PresentInfo> _datas, PresentSortWindow psw)
    {
        List<PresentInfo> realDatas = new List<PresentInfo>();
        for (int i = 0; i < _datas.Count; i++)
        {
            if (psw.IsCheck(_datas[i]))
            {
                realDatas.Add(_datas[i]);
            }
        }

        return realDatas;
    }

    /// <summary>
    /// Tab clicks are ignored while ApiDataManager is busy. This tab forces the unclaimed view and
    /// re-renders its cache without a request, then resets every tab to white and highlights the
    /// clicked one.
    /// </summary>
    public void OnClick_DisplayPresentList(PopupButton btn)
    {
        if (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
        {
            return;
        }

        isShowUnAcquiredList = true;
        this.endlessList.ChangeItem(OnClick_GetPresent, (int)ItemKind.UnAcquiredPresent);
        this.endlessList.RefreshList(unAcquiredDatas, isShowUnAcquiredList, isSortByNew);
        presentHistoryText.Set(SystemTextManager.Keywords.btn_present_history);
        ChangeActiveOfPageMovementButton();

        foreach (var item in btnOnlyInUnAcquiredList)
        {
            item.SetActive(isShowUnAcquiredList);
        }

        ChangeActiveOfDisplayObject(true, false, false);

        if(popupBtns != null)
        {
            popupBtns.ForEach(p =>
            {
                p.ActiveColor = Color.white;
            });
        }

        btn.ActiveColor = btn_SelectColor;
    }

    public void OnClick_DisplayHeartSendList(PopupButton btn)
    {
        if (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
        {
            return;
        }

        // Rows in this view call OnClick_HeartSendButton; no server request is made when switching
        // here.
        this.endlessList.ChangeItem(OnClick_HeartSendButton, (int)ItemKind.HeartSend);

        this.endlessList.ClearAndAddDatas(m_HeartSendFriendInfoSerList);
        
        ChangeActiveOfDisplayObject(false, true, false);

        if (popupBtns != null)
        {
            popupBtns.ForEach(p =>
            {
                p.ActiveColor = Color.white;
            });
        }

        btn.ActiveColor = btn_SelectColor;
    }

    public void OnClick_DisplayFriendApprovalList(PopupButton btn)
    {
        if (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
        {
            return;
        }

        // Rows in this view open the friend request window through OnClick_ApprovalButton.
        this.endlessList.ChangeItem(OnClick_ApprovalButton, (int)ItemKind.ApprovalFriend);

        this.endlessList.ClearAndAddDatas(m_ApprovalFriendInfoSerList);

        ChangeActiveOfDisplayObject(false, false, true);

        if (popupBtns != null)
        {
            popupBtns.ForEach(p =>
            {
                p.ActiveColor = Color.white;
            });
        }

        btn.ActiveColor = btn_SelectColor;
    }

    /// <summary>
    /// Friends whose is_heart is 1 are skipped without a request. On success, an OK dialog confirms
    /// the heart was sent.
    /// </summary>
    private void OnClick_HeartSendButton(EndlessListItem item)
    {
        if (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
        {
            return;
        }

        FriendEndlessListItemData data = (FriendEndlessListItemData)item.Data;
        FriendInfoSer friendInfoSer = data.FriendInfo;
        
        if(friendInfoSer.is_heart == 1)
        {
            return;
        }

        var con = new Connections();
        var iSt = con.Friend_SendHeart(friendInfoSer.user_id, (bool _bool, bool isError) =>
        {
            if (isError)
            {
                Debug.LogError("通信失敗 ....");
                return;
            }

            // TempInitParam is shared across popups, so it is cleared before keys 0, 1 and 2 are
            // filled with title, message and close action.
            PopupWindowManager.TempInitParam.Clear();
            PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.confirm));
            PopupWindowManager.TempInitParam.Add(1, SystemTextManager.GetText(SystemTextManager.Keywords.msg_send_heart));
            PopupWindowManager.TempInitParam.Add(2, new Action(() =>
            {
                SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
            }));
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.Ok, PopupWindowManager.TempInitParam);
        });
    }

    public void OnSendHeartToAll()
    {
        // Checks whatever rows the list currently holds, not a particular friend list.
        if (endlessList == null || endlessList.Datas.Count == 0)
        {
            return;
        }

        var con = new Connections();
        var iSt = con.Friend_SendHeartAll((List<string> _bool, bool isError) =>
        {
            if (isError)
            {
                Debug.LogError("通信失敗 ....");
                return;
            }

            PopupWindowManager.TempInitParam.Clear();
            PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.confirm));
            PopupWindowManager.TempInitParam.Add(1, SystemTextManager.GetText(SystemTextManager.Keywords.msg_send_heart_all));
            PopupWindowManager.TempInitParam.Add(2, new Action(() =>
            {
                SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
            }));
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.Ok, PopupWindowManager.TempInitParam);
        });
    }

    private void OnClick_ApprovalButton(EndlessListItem item)
    {
        if (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
        {
            return;
        }

        // Opens the request window for the clicked friend; this class attaches only an empty
        // OnClickYes.
        FriendRequestWindow wnd = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.FriendRequest) as FriendRequestWindow;
        wnd.SetData(((FriendEndlessListItemData)item.Data).FriendInfo);

        wnd.OnClickYes = () =>
        {
        };
    }

    /// <summary>
    /// Steps back one page in the current view and reloads it. The button is enabled only when the
    /// offset is at least one page, so 40 with size 20 becomes 20, never below 0.
    /// </summary>
    public void OnClick_ToBeforePage()
    {
        if (isShowUnAcquiredList)
        {
            unAcquiredOffsetIndex -= oneTimeGetPresentNum;
            LoadPresentUnAcquiredList();
        }
        else
        {
            acquiredOffsetIndex -= oneTimeGetPresentNum;
            LoadPresentAcquiredList();
        }
    }

    /// <summary>
    /// Steps forward one page in the current view and reloads it; the button is enabled only while
    /// another page exists.
    /// </summary>
    public void OnClick_ToNextPage()
    {
        if (isShowUnAcquiredList)
        {
            unAcquiredOffsetIndex += oneTimeGetPresentNum;
            LoadPresentUnAcquiredList();
        }
        else
        {
            acquiredOffsetIndex += oneTimeGetPresentNum;
            LoadPresentAcquiredList();
        }
    }

    /// <summary>
    /// Each list is null-checked because it may be left unassigned in the inspector; each call in
    /// this class passes exactly one true.
    /// </summary>
    private void ChangeActiveOfDisplayObject(bool isDisplayOnlyPresent, bool isDisplayOnlyHeartSendList, bool isDisplayOnlyApprovalFriend)
    {
        if(displayOnlyPresentList != null)
        {
            displayOnlyPresentList.ForEach(d =>
            {
                d.SetActive(isDisplayOnlyPresent);
            });
        }

        if (displayOnlyHeartSendList != null)
        {
            displayOnlyHeartSendList.ForEach(d =>
            {
                d.SetActive(isDisplayOnlyHeartSendList);
            });
        }

        if (displayOnlyApprovalFriendList != null)
        {
            displayOnlyApprovalFriendList.ForEach(d =>
            {
                d.SetActive(isDisplayOnlyApprovalFriend);
            });
        }
    }

    /// <summary>
    /// With page size 20 and count 45, offset 20 enables both buttons (20 &gt;= 20, 40 &lt; 45).
    /// Offset 40 disables next, since 60 &lt; 45 is false. If no count is stored, the next button
    /// keeps its previous state.
    /// </summary>
    private void ChangeActiveOfPageMovementButton()
    {
        if (isShowUnAcquiredList)
        {
            if (toBeforePageButton != null)
            {
                toBeforePageButton.SetTouchActive(unAcquiredOffsetIndex >= oneTimeGetPresentNum);
            }

            GamePlayData api = SingletonMonoBehaviour<GamePlayData>.GetInstance();
            if (!api.apiData.ContainsKey(ApiDataType.present_count))
            {
                return;
            }

            int maxPresentCountForNextButton = (int)api.apiData[ApiDataType.present_count];

            if (toNextPageButton != null)
            {
                toNextPageButton.SetTouchActive((unAcquiredOffsetIndex + oneTimeGetPresentNum) < maxPresentCountForNextButton);
            }
        }
        else
        {
            if (toBeforePageButton != null)
            {
                toBeforePageButton.SetTouchActive(acquiredOffsetIndex >= oneTimeGetPresentNum);
            }

            // The history view uses its own received count and offset, the same way as the
            // unclaimed branch.
            GamePlayData api = SingletonMonoBehaviour<GamePlayData>.GetInstance();
            if (!api.apiData.ContainsKey(ApiDataType.present_received_count))
            {
                return;
            }

            int maxPresentCountForNextButton = (int)api.apiData[ApiDataType.present_received_count];

            if (toNextPageButton != null)
            {
                toNextPageButton.SetTouchActive((acquiredOffsetIndex + oneTimeGetPresentNum) < maxPresentCountForNextButton);
            }
        }
    }
}
