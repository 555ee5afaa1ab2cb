/*
 * Builds the medal card-trade list and keeps its scroll position and sort/filter choice. Prepare
 * creates the sort/filter dictionary once, with every skill type visible and rarity order, then
 * rebuilds the list and applies the stored scroll position. SetupList reads the card collection
 * and the MedalCharaTradeShop items, sorts a copy of the user card list with that dictionary, and
 * creates one node for each card that has a matching shop item. OnSort opens the sorting window
 * with the dictionary, and its close callback swaps in the returned dictionary and rebuilds the
 * list. Delete destroys the nodes and stops the layout coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CardShopView : MonoBehaviour
{
    [SerializeField]
    private TouchScrollRect m_ScrollRect;

    [SerializeField]
    private GameObject m_CardShopNodePrefab;

    [SerializeField]
    private NumberViewer m_MedalNumText;

    /// <summary>
    /// Normalized vertical scroll value. SaveScrollPosition stores it, ResetScrollPosition applies
    /// it, and Init and Prepare set it to 1.
    /// </summary>
    private float m_CurrentScrollPosition;

    /// <summary>
    /// WaitInitialize keeps yielding at each end of frame while this is true.
    /// </summary>
    private bool m_Initializing;

    private bool m_Initialized;

    /// <summary>
    /// レイアウト復元コルーチン.
    /// </summary>
    private Coroutine m_WaitingCoroutine;

    [SerializeField]
    CardTradeNumSelectWindow m_Parent;

    [SerializeField]
    private Text m_FilterAndSortButtonText;
    
    
    /// <summary>
    /// カードの表示スキルID/ソート順のバラメータ
    /// </summary>
    Dictionary<int, object> m_VisibleSkillAndSortType;
    
    /// <summary>
    /// If either flag is set, nothing changes. Otherwise both flags are cleared and the scroll
    /// value is set to 1, so in practice only the scroll value is reset.
    /// </summary>
    public void Init()
    {
        if (m_Initializing || m_Initialized)
        {
            return;
        }

        m_Initializing = false;
        m_Initialized = false;
        this.m_CurrentScrollPosition = 1f;
    }

    public void Prepare()
    {
        this.m_CurrentScrollPosition = 1f;

        // The dictionary is built once, so the choice made in the sorting window survives later
        // Prepare calls. Dictionary.Add throws if two skill types share an id or if one of them
        // equals ViewOrderKey.
        if (m_VisibleSkillAndSortType == null)
        {
            m_VisibleSkillAndSortType = new Dictionary<int, object>();

            List<SkillTypeData> dataList = SkillTypeData.DataList;
            if (dataList != null)
            {
                foreach (SkillTypeData skillType in dataList)
                {
                    m_VisibleSkillAndSortType.Add(skillType.SkillTypeId, true);
                }
            }

            m_VisibleSkillAndSortType.Add(CardSceneLayouter.ViewOrderKey, CardSceneLayouter.ViewOrderSortType.Rarity);
        }

        // The list is rebuilt before the scroll value is applied, so the value lands on the new
        // content.
        Reload();
        this.ResetScrollPosition();
    }

    public void Delete()
    {
        InfinityPuzzleUtility.DestroyChildren(m_ScrollRect.content);

        if (m_WaitingCoroutine != null)
        {
            // Unity stops a coroutine only through the behaviour that started it, so this
            // coroutine is expected to have been started on the AppSystemManager instance.
            SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().StopCoroutine(m_WaitingCoroutine);
        }

        m_WaitingCoroutine = null;
    }

    /// <summary>
    /// If m_Initializing is already false, the callback runs on the first step without waiting a
    /// frame.
    /// </summary>
    private IEnumerator WaitInitialize(Action callback)
    {
        var wait = new WaitForEndOfFrame();
        while (m_Initializing)
        {
            yield return wait;
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// メダル枚数セット.
    /// </summary>
    public void SetMedalNum()
    {
        var medalNum = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetUserItemNum(40002);
        this.m_MedalNumText.SetValue(medalNum, false, false);
    }

    

    /// <summary>
    /// 再読み込み.
    /// </summary>
    private void Reload()
    {
        SetupList();
    }

    /// <summary>
    /// 一覧初期化.
    /// </summary>
    private void SetupList()
    {
        m_ScrollRect.ClearAll(true);

        var charaCollection = (CharacterCollection)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.card_collection];
        var shopData = (ShopData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.item_shop_data];
        var datas = shopData.FetchShopItems(ShopID.MedalCharaTradeShop);

        // A prefab asset has a null scene name. A scene object is moved under the scroll rect
        // itself rather than its content and hidden, so the DestroyChildren call below does not
        // remove the template and it never shows as a row.
        if (this.m_CardShopNodePrefab.scene.name != null)
        {
            this.m_CardShopNodePrefab.transform.SetParent(m_ScrollRect.transform, false);
            this.m_CardShopNodePrefab.gameObject.SetActive(false);
        }

        InfinityPuzzleUtility.DestroyChildren(this.m_ScrollRect.content);

        // A copy is sorted, so the shared UserCardDataList is not handed to Sort.
        List<UserCardData> cardDataList = new List<UserCardData>(UserCardData.UserCardDataList);

        // Prepare must have filled the dictionary first, and its ViewOrderKey entry must hold a
        // ViewOrderSortType. The whole dictionary, including the skill-type flags, is also passed
        // on to Sort.
        cardDataList = UserCardData.Sort(cardDataList, (CardSceneLayouter.ViewOrderSortType)m_VisibleSkillAndSortType[CardSceneLayouter.ViewOrderKey], m_VisibleSkillAndSortType);

        UpdateSortButtonTextBySortType((CardSceneLayouter.ViewOrderSortType)m_VisibleSkillAndSortType[CardSceneLayouter.ViewOrderKey]);

        for (int i = 0; i < cardDataList.Count; i++)
        {
            var data = cardDataList[i];
            // Each card does a linear search of the shop items. Cards with no item whose obj_id
            // equals CardId get no node, so three cards with two matching items give two nodes.
            ShopItemData shopItemData = datas.Find(t => t.obj_id == data.CardId);
            if (shopItemData == null)
            {
                continue;
            }

            bool isHas = charaCollection.character_collection.Contains(data.CardId);

            int skillLevel = data.GetSkillLevel();
            int skillMaxLevel = data.GetSkillMaxLevel();
            // For example, skill level 5 of max 5 gives true, and level 4 of max 5 gives false.
            bool isSkillMaxLevel = skillLevel >= skillMaxLevel;

            var node = this.CreateNode();
            // The node shows the item's purchase_value as its price and reports back through
            // OnExchange.
            node.Init(data.CardId, shopItemData.purchase_value, isHas, isSkillMaxLevel, this.OnExchange);
            node.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The node is not used, and isExecute is only logged. Only the parent's prepare flag is
    /// changed.
    /// </summary>
    private void OnExchange(CardShopNode node, bool isExecute)
    {
        Log.i(string.Format("OnExchange:{0}", isExecute));
        if (m_Parent != null)
        {
            m_Parent.SetPrePareFlg(true);
        }
    }

    private CardShopNode CreateNode()
    {
        var go = GameObject.Instantiate(this.m_CardShopNodePrefab) as GameObject;
        go.gameObject.SetActive(true);
        // worldPositionStays is false, so the node keeps the prefab's local layout under the
        // content. The prefab must carry a CardShopNode component.
        go.transform.SetParent(this.m_ScrollRect.content, false);

        var node = go.GetComponent<CardShopNode>();
        return node;
    }

    /// <summary>
    /// スクロール位置を記録.
    /// </summary>
    public void SaveScrollPosition()
    {
        this.m_CurrentScrollPosition = this.m_ScrollRect.verticalNormalizedPosition;
    }

    /// <summary>
    /// スクロール位置を復元.
    /// </summary>
    public void ResetScrollPosition()
    {
        this.m_ScrollRect.verticalNormalizedPosition = this.m_CurrentScrollPosition;
    }

    /// <summary>
    /// 開く前にスクロールバーを下までスクロールさせる
    /// </summary>
    public void ScrollRockUntilOpenEnd()
    {
        // m_Parent must be assigned. The scroll is forced to 1 only while the parent's
        // isScrollRock is true.
        if (m_Parent.isScrollRock == false)
        {
            return;
        }

        if (m_ScrollRect == null)
        {
            return;
        }
        m_ScrollRect.verticalNormalizedPosition = 1f;
    }

    /// <summary>
    /// カードショップ用アイテム情報取得.
    /// </summary>
    private IEnumerator FetchShopItems(Action<bool> callback)
    {
        var connection = new Connections();
        var packetNumber = connection.FetchShopItems((int)ShopID.MedalCharaTradeShop);
        while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
        {
            yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
        }
        yield return new WaitForEndOfFrame();
        connection = null;

        if (!HTTP.PacketSuccession(packetNumber))
        {
            if (callback != null) callback(false);
            yield break;
        }
        if (callback != null) callback(true);

        yield break;
    }

    public void OnSort()
    {
        // The live dictionary is handed to the window.
        var window = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWithNewLayer(PopupWindowManager.PopupKind.CardSorting, m_VisibleSkillAndSortType) as CardSortingWindow;

        if (window != null)
        {
            window.OnClosedCallback = OnSelectedSortType;
        }
    }

    private void OnSelectedSortType(Dictionary<int, object> sortTypeDic)
    {
        // The returned dictionary replaces the field, and the list is rebuilt without touching the
        // stored scroll value.
        m_VisibleSkillAndSortType = sortTypeDic;
        SetupList();
    }
    
    private void SetSortButtonText(string text)
    {
        if (m_FilterAndSortButtonText == null)
        {
            return;
        }

        m_FilterAndSortButtonText.text = text;
    }

    public void UpdateSortButtonTextBySortType(CardSceneLayouter.ViewOrderSortType CurrentSortType)
    {
        string tempSortTypeText = string.Empty;

        // For example, Rarity sets the label to "レア度". Any value not listed here leaves an empty
        // string, which clears the label.
        switch (CurrentSortType)
        {
            case CardSceneLayouter.ViewOrderSortType.OrderOfGet:
                tempSortTypeText = "入手順";
                break;
            case CardSceneLayouter.ViewOrderSortType.Rarity:
                tempSortTypeText = "レア度";
                break;
            case CardSceneLayouter.ViewOrderSortType.SkillLevel:
                tempSortTypeText = "スキルレベル";
                break;
            case CardSceneLayouter.ViewOrderSortType.SkillCount:
                tempSortTypeText = "スキル使用回数";
                break;
            case CardSceneLayouter.ViewOrderSortType.Special:
                tempSortTypeText = "イベントスキル";
                break;
        }

        SetSortButtonText(tempSortTypeText);
    }
}
