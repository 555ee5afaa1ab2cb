/*
 * Shows a popup for trading card copies, works out which shop purchases the trade turns into and
 * the medal count they lead to, and sends the trade to the server. Init reads the requested
 * trades, picks the single-card or multi-card layout, raises cautions for cards whose last copy
 * would go, and prices the trade through SetMedalBeforeAfterNum and AddExecChangeCard into
 * m_ExecChangeCardDataList. A Yes press, directly or after a yes/no popup, runs ExecuteTrade,
 * which chains coroutines: an optional main-card change, the purchase, then a refetch of cards and
 * party. Every exit of that chain ends in ConnectionFinished, which gives touch back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CardTradeWindow : PopupWindowBase
{
    /// <summary>
    /// Index 0 is the single-card panel and index 1 the multi-card icon panel, so Init needs at
    /// least two entries here.
    /// </summary>
    [SerializeField]
    private RectTransform[] m_TransCardPanels;
    [SerializeField]
    private CardIconViewer m_CardIconViewer;
    [SerializeField]
    private RectTransform m_TransMedalInfo;
    [SerializeField]
    private Text m_CurrentMedalNumText;
    [SerializeField]
    private Text m_TradedMedalNumText;
    [SerializeField]
    private GameObject m_CardIconNode;
    [SerializeField]
    private GameObject m_CardIconParentObj;
    [SerializeField]
    private RectTransform m_TransLevelCaution;
    [SerializeField]
    private RectTransform m_TransSpCaution;
    [SerializeField]
    private RectTransform m_TransLevelMaxCaution;

    /// <summary>
    /// Keys Init looks up in its init dictionary; ChangeCardDataList is read without a null check,
    /// so it must always be supplied.
    /// </summary>
    public class InitParameter: BaseParameter
    {
        public const int CardId = 2;
        public const int TradeNum = 3;
        public const int OnTradedCallback = 4;
        public const int EnableConfirm = 5;
        public const int ChangeCardDataList = 6;
    }

    private System.Action m_OnTradedCallback = null;
    private ShopItemData m_TargetShopItem = null;
    private int m_CardId = 0;
    private int m_TradeNum = 1;
    private int m_BeforeStock = 0;
    private int m_BeforeMedal = 0;
    private int m_AfterStock = 0;
    private int m_AfterMedal = 0;
    private List<ChangeCardData> m_ChangeCardDataList = null;
    /// <summary>
    /// The shop purchases actually sent; built by SetMedalBeforeAfterNum and left as it was if
    /// pricing stops early, in which case ExecuteTrade on a fresh window does nothing.
    /// </summary>
    private List<ChangeCardData> m_ExecChangeCardDataList = null;
    private bool m_EnableConfirm = false;
    /// <summary>
    /// Kept so the trade coroutines can lock and unlock the confirm popup while requests run.
    /// </summary>
    private PopupWindowBase m_YesNoWindow = null;

    public override void Init(Dictionary<int, object> initData)
    {
        base.Init(initData);

        // With no card id given, -1 is passed on to the result popup as is.
        m_CardId = -1;
        if (initData.ContainsKey(InitParameter.CardId))
        {
            m_CardId = (int)initData[InitParameter.CardId];
        }
        m_TradeNum = 1;
        if (initData.ContainsKey(InitParameter.TradeNum))
        {
            m_TradeNum = (int)initData[InitParameter.TradeNum];
        }
        m_OnTradedCallback = null;
        if (initData.ContainsKey(InitParameter.OnTradedCallback))
        {
            m_OnTradedCallback = (System.Action)initData[InitParameter.OnTradedCallback];
        }
        // Unlike the fields above, m_EnableConfirm is not reset here, so it keeps its earlier
        // value when the key is absent.
        if (initData.ContainsKey(InitParameter.EnableConfirm))
        {
            m_EnableConfirm = (bool)initData[InitParameter.EnableConfirm];
        }
        if (initData.ContainsKey(InitParameter.ChangeCardDataList))
        {
            m_ChangeCardDataList = (List<ChangeCardData>)initData[InitParameter.ChangeCardDataList];
        }

        // Total units across all entries, e.g. entries with trade_num 2 and 1 give 3, which
        // selects the multi-card panel with three icons.
        int tradeNum = 0;
        for (int i = 0; i < m_ChangeCardDataList.Count; i++)
        {
            tradeNum += m_ChangeCardDataList[i].trade_num;
        }
        // One unit shows that card in the viewer; zero or a negative total is logged and hides
        // both panels.
        if (tradeNum == 1)
        {
            m_TransCardPanels[0].gameObject.SetActive(true);
            m_TransCardPanels[1].gameObject.SetActive(false);
            m_TransMedalInfo.gameObject.SetActive(false);
            if (m_CardIconViewer != null)
            {
                m_CardIconViewer.SetCardId(m_ChangeCardDataList[0].card_id);
            }
        }
        else if (tradeNum > 1)
        {
            m_TransCardPanels[0].gameObject.SetActive(false);
            m_TransCardPanels[1].gameObject.SetActive(true);
            m_TransMedalInfo.gameObject.SetActive(true);
            CreateCardIcon();
        }else
        {
            Log.e(string.Format("TradeNum{0}", tradeNum));
            m_TransCardPanels[0].gameObject.SetActive(false);
            m_TransCardPanels[1].gameObject.SetActive(false);
        }

        bool levelCaution = false;
        bool specialCaution = false;
        bool levelMaxCaution = false;
        // Cautions apply only to entries trading more than their stock, i.e. the card itself goes:
        // a multi-unit trade warns when skill level is above 1, a single trade warns when skill
        // level is at its maximum, and Special rarity warns in either case.
        for (int i = 0; i < m_ChangeCardDataList.Count; i++)
        {
            ChangeCardData changeCard = m_ChangeCardDataList[i];
            UserCardData card = UserCardData.GetUserCardData(changeCard.card_id);
            if (changeCard.trade_num > card.stock)
            {
                if (tradeNum > 1)
                {
                    if (card.GetSkillLevel() > 1)
                    {
                        levelCaution = true;
                    }
                }
                else
                {
                    if (card.GetSkillLevel() == card.GetSkillMaxLevel())
                    {
                        levelMaxCaution = true;
                    }
                }
                if (card.Rarity == CardDataDefine.Rarity.Special)
                {
                    specialCaution = true;
                }
            }
        }
        m_TransLevelCaution.gameObject.SetActive(levelCaution);
        m_TransLevelMaxCaution.gameObject.SetActive(levelMaxCaution);
        m_TransSpCaution.gameObject.SetActive(specialCaution);

        // Pricing runs after the layout so the two medal texts show the values it computes.
        SetMedalBeforeAfterNum();
        if (m_CurrentMedalNumText != null) m_CurrentMedalNumText.text = m_BeforeMedal.ToString();
        if (m_TradedMedalNumText != null) m_TradedMedalNumText.text = m_AfterMedal.ToString();
    }

    private void CreateCardIcon()
    {
        if (m_CardIconParentObj == null || m_CardIconNode == null)
        {
            return;
        }
        if (m_ChangeCardDataList == null || m_ChangeCardDataList.Count <= 0)
        {
            return;
        }

        // A template that sits in a scene is moved under this window and hidden, so clearing the
        // icon parent below does not destroy it and it is not shown as an icon itself.
        if (m_CardIconNode.scene.name != null)
        {
            m_CardIconNode.transform.SetParent(transform, false);
            m_CardIconNode.gameObject.SetActive(false);
        }

        InfinityPuzzleUtility.DestroyChildren(m_CardIconParentObj.transform as RectTransform);
        // One icon per traded unit, so an entry with trade_num 3 adds three copies of its
        // thumbnail.
        m_ChangeCardDataList.ForEach((l) =>
        {
            for (var i = 0; i < l.trade_num; i++)
            {
                var icon = GameObject.Instantiate(m_CardIconNode);
                if (icon != null)
                {
                    icon.transform.SetParent(m_CardIconParentObj.transform, false);
                    icon.SetActive(true);
                    var cardIcon = icon.GetComponentInChildren<Image>();
                    if (cardIcon != null)
                    {
                        var thumbLoader = new ThumbnailLoader();
                        thumbLoader.SetTarget(cardIcon);
                        if (thumbLoader != null)
                            thumbLoader.LoadThumbnail(AppDefine.PresentKind.Card, AppDefine.ItemCategory.None,
                                l.card_id, false);
                    }
                }
            }
        });
    }

    private void SetMedalBeforeAfterNum()
    {
        // The count for item 40002 becomes both the before and the starting after value; each
        // early return below leaves the after value equal to it.
        m_BeforeMedal = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetUserItemNum(40002);
        m_AfterMedal = m_BeforeMedal;
        if (m_ChangeCardDataList == null)
        {
            return;
        }
        ShopData shopData = (ShopData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.item_shop_data];
        if (shopData == null)
        {
            return;
        }
        List<ShopItemData> stockTradeShopData = shopData.FetchShopItems(ShopID.CharaStockTradeShop);
        if (stockTradeShopData == null)
        {
            return;
        }

        m_ExecChangeCardDataList = new List<ChangeCardData>();
        m_ChangeCardDataList.ForEach(l =>
        {
            int changeStockNum = l.trade_num;
            bool changeCard = false;
            // Units beyond stock mean the card itself is traded: with trade_num 3 and Stock 2, two
            // units go as a stock purchase and one as a card purchase.
            if (changeStockNum > UserCardData.GetUserCardData(l.card_id).Stock)
            {
                changeCard = true;
                changeStockNum--;
            }
            if (changeStockNum > 0)
            {
                // Stock purchases match shop items with check type 0 and level 0.
                AddExecChangeCard(ObjKind.Stock, stockTradeShopData, l, changeStockNum, 0, 0);
            }
            if (changeCard)
            {
                int level = UserCardData.GetUserCardData(l.card_id).GetSkillLevel();
                // The card purchase matches check type 1 at the card's current skill level, so its
                // price follows the level.
                AddExecChangeCard(ObjKind.Card, stockTradeShopData, l, 1, level, 1);
            }
        });
        
        Log.i("ExecChangeChangeCardDataList:" + m_ExecChangeCardDataList.Count);
    }

    private void AddExecChangeCard(ObjKind purchaceKind, List<ShopItemData> shopItemDatas, ChangeCardData changeCard, int tradeNum, int level, int checkType)
    {
        // The first shop item with the given kind, card id, check type and level is used; with no
        // match the units add no purchase and no medals.
        var execStockCard = shopItemDatas.Find(t => t.purchase_kind == (int)purchaceKind && t.purchase_id == changeCard.card_id && t.check_type == checkType && t.check_1 == level);
        if (execStockCard != null)
        {
            var execChangeCardData = new ChangeCardData
            {
                card_id = changeCard.card_id,
                shop_id = execStockCard.id,
                trade_num = tradeNum
            };
            m_ExecChangeCardDataList.Add(execChangeCardData);
            // E.g. obj_value 5 for 2 units raises the after value by 10.
            m_AfterMedal += (execStockCard.obj_value * tradeNum);
        }
    }

    public void OnClickYes()
    {
        // Without confirmation enabled the trade starts at once; otherwise the yes/no popup's Yes
        // runs ExecuteTrade.
        if (!m_EnableConfirm)
        {
            ExecuteTrade();
            return;
        }
        OpenConfirmWindow();
    }

    public void OnClickNo()
    {
        // Closing is ignored while a request is in flight so the popup cannot vanish under a
        // running trade.
        if (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) return;
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
    }

    private void OpenConfirmWindow()
    {
        // TempInitParam is a shared static dictionary, so it is cleared before filling keys 0 to 4
        // with title, text, Yes action, No action and a false flag.
        PopupWindowManager.TempInitParam.Clear();
        PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.medal_exchange_title));
        PopupWindowManager.TempInitParam.Add(1, SystemTextManager.GetText(SystemTextManager.Keywords.card_trade_caution_text));
        PopupWindowManager.TempInitParam.Add(2, (System.Action)ExecuteTrade);
        PopupWindowManager.TempInitParam.Add(3, (System.Action)(() =>
        {
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
        }));
        PopupWindowManager.TempInitParam.Add(4, false);
        m_YesNoWindow = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.YesNo, PopupWindowManager.TempInitParam);
    }

    private void ExecuteTrade()
    {
        if (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) return;
        // Requests are not sent while another is running or when pricing found no matching shop
        // item.
        if (m_ExecChangeCardDataList == null || m_ExecChangeCardDataList.Count <= 0) return;

        CharacterMain myCard = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetMainCard();
        // If the player's main card is among the purchases and its requested units exceed its
        // stock, its last copy would leave, so the main card is changed before trading.
        bool myCardTrading = m_ExecChangeCardDataList.Any(x => x.card_id == myCard.main_id);
        bool myCardStockEmpty = false;
        if (myCardTrading)
        {
            UserCardData userCardData = UserCardData.GetUserCardData(myCard.main_id);
            ChangeCardData changeCardData = m_ChangeCardDataList.FirstOrDefault(x => x.card_id == myCard.main_id);
            if (changeCardData.trade_num > userCardData.stock)
            {
                myCardStockEmpty = true;
            }
        }
        //トレード中は他に触らせないようにする
        ExclusionButton.SetAllTouchEnable(false);
        if (myCardStockEmpty)
        {
            // Coroutines are registered with AppSystemManager rather than started on this window,
            // and each step starts the next on success.
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(ChangeMainCard(0));
            return;
        }
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(TradeStocks(0));
    }

    private void ConnectionFinished()
    {
        // Called on every cancel, failure and finish of the trade chain to undo the touch lock set
        // in ExecuteTrade.
        if (m_YesNoWindow != null)
        {
            m_YesNoWindow.SetTouchEnable(true);
        }
        // 通信終了 ここで初めてボタンおｋ
        ExclusionButton.SetAllTouchEnable(true);
    }

    IEnumerator ChangeMainCard(int time)
    {
        if (m_YesNoWindow != null)
        {
            m_YesNoWindow.SetTouchEnable(false);
        }

        Connections connection = new Connections();
        int packetNumber = 0;

        CharacterMain characterMain = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetMainCard();
        // The replacement main card is the owned card with the lowest id that this trade does not use up.
        UserCardData userCardData = UserCardData.GetMinCardIdUserCardData(x => m_ChangeCardDataList.Any(c => c.card_id == x.CardId && c.trade_num > x.stock));

        //　メインカード変更
        if (characterMain != null && characterMain.main_id != userCardData.CardId)
        {
            packetNumber = connection.UpdateCharacterMain(userCardData.CardId);
            // Waits on the shared busy flag, polling every CONNECTION_WAIT seconds, before
            // checking this packet's result.
            while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
            {
                yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
            }
            // A cancelled or failed change stops the chain without trading and restores touch.
            if (HTTP.PacketCanceled(packetNumber))
            {
                ConnectionFinished();
                yield break;
            }

            if (!HTTP.PacketSuccession(packetNumber))
            {
                ConnectionFinished();
                yield break;
            }
            yield return new WaitForEndOfFrame();
            //　メインカード更新
            if (characterMain != null)
            {
                // Local main-card data and the card scene's last main id are updated only after
                // the server accepted the change.
                characterMain.main_id = userCardData.CardId;
                SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData(ApiDataType.main_card, characterMain);
                SingletonMonoBehaviour<CardSceneManager>.GetInstance().LastMainCardId = characterMain.main_id;
            }
            //　メインカード設定でスキル使用判定が変動する場合があるので判定
            SingletonBase<PuzzleStageSelectInfo>.GetInstance().CheckSingleSpecialSkillUsed();
        }

        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(TradeStocks(0));
    }

    IEnumerator TradeStocks(int time)
    {
        if (m_YesNoWindow != null)
        {
            m_YesNoWindow.SetTouchEnable(false);
        }

        Connections connection = new Connections();
        int packetNumber = 0;
        // A single purchase uses PaymentItem with its shop id and count; several go in one
        // PaymentItemList request.
        if (m_ExecChangeCardDataList.Count == 1)
        {
            packetNumber = connection.PaymentItem(m_ExecChangeCardDataList[0].shop_id, m_ExecChangeCardDataList[0].trade_num);
        }
        else
        {
            packetNumber = connection.PaymentItemList(m_ExecChangeCardDataList);
        }
        while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
        {
            yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
        }
        yield return new WaitForEndOfFrame();

        // The result is checked only after the wait and one frame; on cancel or failure no refetch
        // runs and the result popup is not shown.
        if (HTTP.PacketCanceled(packetNumber))
        {
            ConnectionFinished();
            yield break;
        }

        if (!HTTP.PacketSuccession(packetNumber))
        {
            ConnectionFinished();
            yield break;
        }
        // Card data and the party (a card's last copy leaves it) are refetched after trading so
        // that stock, owned cards and the party reflect the trade before the result is shown.
        SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(FetchCardList());
    }

    private IEnumerator FetchCardList()
    {
        Connections connection = new Connections();
        int packetNumber = 0;

        // Only the card fetch's packet number is kept and checked; the party fetch runs within the
        // same busy wait.
        packetNumber = connection.FetchCards();
        connection.FetchCharacterParty();
        while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
        {
            yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
        }
        yield return new WaitForEndOfFrame();
        if (HTTP.PacketCanceled(packetNumber))
        {
            ConnectionFinished();
            yield break;
        }
        if (!HTTP.PacketSuccession(packetNumber))
        {
            ConnectionFinished();
            yield break;
        }
        connection = null;

        // Order here: result popup, caller's callback, card scene refresh, then touch is restored
        // and the popup reference dropped.
        OpenPopupResult();
        if (m_OnTradedCallback != null)
        {
            m_OnTradedCallback();
        }
        // The card scene's list, main card and party selections follow the cards now held.
        SingletonMonoBehaviour<CardSceneManager>.GetInstance().OnTradedCard();

        ConnectionFinished();
        m_YesNoWindow = null;
    }

    private void OpenPopupResult()
    {
        PopupWindowManager.TempInitParam.Clear();
        // The medal values were computed in Init, before the trade, and the requested list is
        // passed rather than the purchases sent.
        PopupWindowManager.TempInitParam.Add(2, m_CardId);
        PopupWindowManager.TempInitParam.Add(3, m_BeforeStock);
        PopupWindowManager.TempInitParam.Add(4, m_BeforeMedal);
        PopupWindowManager.TempInitParam.Add(5, m_AfterStock);
        PopupWindowManager.TempInitParam.Add(6, m_AfterMedal);
        PopupWindowManager.TempInitParam.Add(7, m_ChangeCardDataList);
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.CardTradeResult, PopupWindowManager.TempInitParam);
    }
}
