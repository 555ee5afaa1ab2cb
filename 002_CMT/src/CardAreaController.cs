/*
 * Builds and maintains the scrollable grid of card nodes for the card scene, using card master
 * data filtered by IP id and skill type, then orders it by a chosen key with owned cards placed
 * first. InitCardListView reads the current main and party card ids, creates one node per card
 * that passes the filters from a prefab chosen by view mode, marks each node's selection order,
 * and records the first master index of each IP id for ScrollToIpPosition. Sort reorders the node
 * list and then the sibling order of the node transforms, so the layout follows the list.
 * OnSelectedCard updates the main or party selection, swaps party slots when needed, and reports
 * changes through the two callbacks. InitCardListView must run before Sort, OnSelectedCard or
 * ScrollToIpPosition, because they work on the node list and index table it fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// カードエリアの表示管理
/// </summary>
public class CardAreaController : SingletonMonoBehaviour<CardAreaController>
{

	/**
	 * @breaf	カード生成のベースオブジェクト(通常
	 */
	[SerializeField]
	private GameObject m_CardNodeSrcMainPrefab;

	/**
	 * @breaf	カード生成のベースオブジェクト(ヴィランズ
	 */
	[SerializeField]
	private GameObject m_CardNodeSrcVilalinsPrefab;

	/*
	 * @breaf	スクロールビューコンポーネントの取得用
	 */
	[SerializeField]
	private TouchScrollRect m_CardScrollRect;

	/*
	 * @breaf	絞込みボタンのテキスト設定用
	 */
	[SerializeField]
	private Text m_FilterAndSortButtonText;

	/*
	 * @breaf	カードの大きさ
	 */
	[SerializeField]
	private Vector2 m_CardSize = new Vector2(120.0f, 180.0f);

	/*
	 * @breaf	カード間の間隔
	 */
	[SerializeField]
	private Vector2 m_CardSpace = new Vector2(64.0f, 32.0f);

	/**
	 * @breaf	1LISTあたりの管理数
	 */
	private const int NODE_CAPACITY = 32;

	/**
	 * @breaf	1LINEあたりのカード表示数
	 */
	private const int CARD_NUM_IN_LINE = 3;

	/**
	 * @breaf	1PAGEあたりのLINE表示数
	 */
	private const int LINE_NUM_IN_PAGE = 3;

	/**
	 * @breaf	カードリストの最大LINE数
	 */
	private int m_TotalLineNum;

	/*
	 * @breaf	IPidフィルター
	 */
	private int m_IpIdFilter;

	/*
	 * @breaf	表示モード
	 */
	private CardSceneLayouter.ViewMode m_ViewMode;

	/*
	 * @breaf	カード表示リスト
	 */
	private AppList m_CardNodeList = new AppList(NODE_CAPACITY);

	/*
	 * @breaf	IPid対応Index辞書
	 */
	private Dictionary<int, int> m_IPIndexDict = new Dictionary<int, int> { };

	/**
	 * @breaf	メインカードが変更された際に発生するコールバック
	 */
	public Action<int> OnChangedMainCardCallback { get; set; }

	/** 
	 * @breaf	パーティカードが変更された際に発生するコールバック
	 */
	public Action<int, int> OnChangedPartyCardCallback { get; set; }

	/**
	 * @breaf	現在選択中のメインカードのカードID
	 */
	public int CurrentSelectedMainCardId { get; private set; }

	/**
	 * @breaf	現在選択中のパーティカードのカードIDリスト
	 */
	public List<int> CurrentSelectedPartyCardIdList { get; private set; }

	/*
	 * @breaf	初期化処理
	 */
	protected override void Initialize()
	{
	}

	/*
	 * @breaf	解放処理
	 */
	protected override void Release()
	{
	}

	/// <summary>
	/// カード表示リストを初期化する
	/// </summary>
	public void InitCardListView(CardSceneLayouter.ViewMode viewMode, int ipIdFilter = 0, Dictionary<int, bool> skillTypeFilter = null)
	{
		// Holds the number of master entries scanned, not the number of nodes created, and it also
		// sets m_TotalLineNum at the end.
		int length = 0;

		// パラメータ更新
		m_ViewMode = viewMode;
		// Nodes whose card id equals this snapshot get selection order 0 in Normal mode.
		CurrentSelectedMainCardId = GetCurrentMainCardId();

		// The party card ids are copied into a fresh list on every rebuild. If the party API data
		// or its list is absent, the list stays empty. OnSelectedCard later indexes this list by
		// party slot.
		CharacterParty partyData = (CharacterParty)SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.party_card);
		var cardPartyList = partyData != null ? partyData.character_party : null;
		CurrentSelectedPartyCardIdList = new List<int>();
		int cardPartyListCount = 0;
		if (cardPartyList != null)
		{
			cardPartyListCount = cardPartyList.Count;
		}
		for (int i = 0; i < cardPartyListCount; i++)
		{
			CurrentSelectedPartyCardIdList.Add(cardPartyList[i]);
		}

		// カードマスターデータ取得
		List<CardMasterData> cardMasterList = null;
		// An ipIdFilter of zero or below means no IP filter, so the whole master list is used.
		if (ipIdFilter <= 0)
		{
			cardMasterList = CardMasterData.CardMasterDataList;
			length = cardMasterList.Count;
		}
		else
		{
			cardMasterList = CardMasterData.GetMasterDataByIpId(ipIdFilter);
			length = cardMasterList.Count;
		}
		if (cardMasterList == null) { return; }

		// デフォルト用スキルタイプの取得
		SkillTypeData skillTypeDataDefault = new SkillTypeData();
		// The default skill type is the last entry of the skill type master list. A card whose
		// skill type is not a key in the filter falls back to it, so that entry's flag decides
		// such cards.
		if (skillTypeFilter != null)
		{
			List<SkillTypeData> masterData = SkillTypeData.DataList;
			if (masterData != null)
			{
				skillTypeDataDefault = masterData[masterData.Count - 1];
			}
		}

		// ノード初期化
		ClearNode();
		// The IP index table is rebuilt from scratch, and ipIdPrev tracks the IP id recorded most
		// recently.
		m_IPIndexDict.Clear();
		int ipIdPrev = 0;
		for (int i = 0; i < length; i++)
		{
			int cardId = cardMasterList[i].CardId;

			// Under a skill filter, a card with a negative id uses the default type, a card whose
			// type id is negative is dropped, and a card whose flag in the filter is false is also
			// skipped.
			if (skillTypeFilter != null)
			{
				SkillMasterData cardSkillMaster = cardId >= 0 ? SkillMasterData.GetMasterData(cardMasterList[i].SkillId) : default(SkillMasterData);
				SkillTypeData cardSkillTypeData = cardId >= 0 ? SkillTypeData.GetMasterData(cardSkillMaster.SkillTypeId) : skillTypeDataDefault;
				if (cardSkillTypeData.SkillTypeId < 0)
				{
					continue;
				}

				if (!skillTypeFilter.ContainsKey(cardSkillTypeData.SkillTypeId))
				{
					cardSkillTypeData = skillTypeDataDefault;
				}
				if (!skillTypeFilter[cardSkillTypeData.SkillTypeId])
				{
					continue;
				}
			}

			// Normal mode uses the main prefab, and Vilalins or PartyChange use the other one. In
			// any other mode no node is made and the card is skipped.
			GameObject node = null;
			if (m_ViewMode == CardSceneLayouter.ViewMode.Normal)
			{
				node = GameObject.Instantiate(m_CardNodeSrcMainPrefab);
			}
			else if (m_ViewMode == CardSceneLayouter.ViewMode.Vilalins || m_ViewMode == CardSceneLayouter.ViewMode.PartyChange)
			{
				node = GameObject.Instantiate(m_CardNodeSrcVilalinsPrefab);
			}
			if (node == null) { continue; }

			if (m_CardScrollRect != null)
			{
				m_CardScrollRect.AddNode(node);
			}

			CardSelectNode cardSelectNode = node.GetComponent<CardSelectNode>();
			if (cardSelectNode == null) { continue; }

			// A card the user does not own gets id 0, so the node's CardId is 0. That value is
			// what the selection matching and the sort keys see later.
			if (UserCardData.IsHaveUserCard(cardId))
			{
				cardSelectNode.SetCardId(cardId, m_CardSize);
			}
			else
			{
				cardSelectNode.SetCardId(0, m_CardSize);
			}

			cardSelectNode.OnSelectedCardCallback = OnSelectedCard;

			// Normal mode marks only the main card with 0 and every other node with -1. The party
			// modes use the card's index in the party list, which is -1 when the card is absent.
			if (m_ViewMode == CardSceneLayouter.ViewMode.Normal)
			{
				if (cardSelectNode.CardId == CurrentSelectedMainCardId)
				{
					cardSelectNode.SetSelectedOrder(0);
				}
				else
				{
					cardSelectNode.SetSelectedOrder(-1);
				}
			}
			else if (m_ViewMode == CardSceneLayouter.ViewMode.Vilalins || m_ViewMode == CardSceneLayouter.ViewMode.PartyChange)
			{
				int order = CurrentSelectedPartyCardIdList.IndexOf(cardSelectNode.CardId);
				cardSelectNode.SetSelectedOrder(order);
			}

			m_CardNodeList.Add(cardSelectNode);

			// Records, for each IP id, the index i of that IP's first card with a positive id. i
			// is the position in cardMasterList, counting cards the filters skipped.
			if (cardId > 0)
			{
				if (cardMasterList[i].IpId != ipIdPrev)
				{
					if (!m_IPIndexDict.ContainsKey(cardMasterList[i].IpId))
					{
						ipIdPrev = cardMasterList[i].IpId;
						m_IPIndexDict.Add(ipIdPrev, i);
					}
				}
			}
		}

		// Worked example: with length 10, GetLineIndex(9) is 3, so there are 4 lines. With length
		// 0, GetLineIndex(-1) clamps to 0, which gives 1 line.
		m_TotalLineNum = GetLineIndex(length - 1) + 1;
	}

	/**
	 * @breaf	カード表示リストを初期化する
	 */
	public void SetViewMode(CardSceneLayouter.ViewMode mode)
	{
		// PartyChange is folded into Vilalins before the rebuild, so the nodes are built and set
		// with Vilalins. The rebuild uses no IP or skill filter.
		if (mode == CardSceneLayouter.ViewMode.PartyChange)
		{
			mode = CardSceneLayouter.ViewMode.Vilalins;
		}
		InitCardListView(mode);

		for (int i = 0, max = m_CardNodeList.Count; i < max; i++)
		{
			CardSelectNode node = (CardSelectNode)m_CardNodeList.GetNode(i);
			if (node != null)
			{
				node.SetViewMode(mode);
			}
		}
	}

	/*
	 * @breaf 表示順ソート処理
	 */
	public void Sort(CardSceneLayouter.ViewOrderSortType sortType, bool isDescendingOrder)
	{
		// The sort key is chosen by sort type. None, or any unlisted value, returns without
		// reordering or changing the button text.
		if (m_CardNodeList == null) { return; }

		Func<IAppListNode, Int64> sortFunc = null;
		switch (sortType)
		{
			case CardSceneLayouter.ViewOrderSortType.OrderOfGet:
				sortFunc = GetCardAcquiredDate;
				break;
			case CardSceneLayouter.ViewOrderSortType.Rarity:
				sortFunc = GetCardRality;
				break;
			case CardSceneLayouter.ViewOrderSortType.SkillLevel:
				sortFunc = GetCardSkillLevel;
				break;
			case CardSceneLayouter.ViewOrderSortType.SkillCount:
				sortFunc = GetCardSkillCount;
				break;
			case CardSceneLayouter.ViewOrderSortType.Special:
				sortFunc = GetCardSpecial;
				break;
			default:
				return;
		}

		if (isDescendingOrder)
		{
			m_CardNodeList.OrderByDescending(sortFunc);
		}
		else
		{
			m_CardNodeList.OrderBy(sortFunc);
		}

		// A final descending pass by ownership puts cards with a user card entry, which have key
		// 1, ahead of the rest, which have key 0.
		m_CardNodeList.OrderByDescending(GetPossessingCard);

		// Moving each node to last sibling in list order makes the transform child order match the
		// sorted list, so the layout shows the new order.
		for (int i = 0, max = m_CardNodeList.Count; i < max; i++)
		{
			CardSelectNode node = (CardSelectNode)m_CardNodeList.GetNode(i);
			if (node != null)
			{
				node.transform.SetAsLastSibling();
			}
		}

		UpdateSortButtonTextBySortType(sortType);
	}

	/*
	 * @breaf	絞込みボタンのテキストを設定
	 * @param	設定するテキスト
	 */
	private void SetSortButtonText(string text)
	{
		if (m_FilterAndSortButtonText == null) { return; }

		m_FilterAndSortButtonText.text = text;
	}

	/*
	 * @breaf	テキストソートボタンのテキストを設定
	 * @param	設定するテキスト
	 */
	public void UpdateSortButtonTextBySortType(CardSceneLayouter.ViewOrderSortType CurrentSortType)
	{
		string strSortTypeText = string.Empty;
		switch (CurrentSortType)
		{
			case CardSceneLayouter.ViewOrderSortType.OrderOfGet:
				strSortTypeText = "入手順";
				break;
			case CardSceneLayouter.ViewOrderSortType.Rarity:
				strSortTypeText = "レア度";
				break;
			case CardSceneLayouter.ViewOrderSortType.SkillLevel:
				strSortTypeText = "スキルレベル";
				break;
			case CardSceneLayouter.ViewOrderSortType.SkillCount:
				strSortTypeText = "スキル使用回数";
				break;
			case CardSceneLayouter.ViewOrderSortType.Special:
				strSortTypeText = "イベントスキル";
				break;
		}
		SetSortButtonText(strSortTypeText);
	}

	/**
	 * @breaf	カード表示においてのLINE単位のIndex取得
	 */
	public int GetLineIndex(int index)
	{
		if (index < 0)
		{
			return 0;
		}
		return index / CARD_NUM_IN_LINE;
	}

	/*
	 * @breaf	カードリストのスクロールをIpIdの位置へスクロール
	 */
	public void ScrollToIpPosition(int ipId)
	{
		// Does nothing when the IP id was never recorded by the last InitCardListView, for example
		// when all its cards were filtered out.
		if (m_CardScrollRect == null) { return; }
		if (!m_IPIndexDict.ContainsKey(ipId)) { return; }

		// Scrolling covers only the lines past the last full page. For example, with 10 lines and
		// 3 per page the limit is 7, and line 2 maps to 2/7. A target beyond the limit, in the last
		// page, goes to the end (1); a list no longer than one page leaves the position at 0.
		var maxLineNumLimit = m_TotalLineNum - LINE_NUM_IN_PAGE;
		var centerIndex = GetLineIndex(m_IPIndexDict[ipId]);
		var normalizedPosition = m_CardScrollRect.normalizedPosition;
		normalizedPosition.x = 0.0f;
		if (maxLineNumLimit > 0)
		{
			normalizedPosition.x = Mathf.Min((float)centerIndex / (float)maxLineNumLimit, 1.0f);
		}
		m_CardScrollRect.normalizedPosition = normalizedPosition;
	}

	/*
	 * @breaf	カードノードの解放処理
	 */
	private void ClearNode()
	{
		// Each node is removed from the scroll view and its GameObject destroyed before the list
		// is emptied.
		for (int i = 0; i < m_CardNodeList.Count; i++)
		{
			CardSelectNode node = (CardSelectNode)m_CardNodeList.GetNode(i);
			if (node != null)
			{
				if (m_CardScrollRect != null)
				{
					m_CardScrollRect.RemoveNode(node.gameObject);
				}
				GameObject.Destroy(node.gameObject);
			}
		}
		m_CardNodeList.Clear();
	}

	public void OnSelectedCard(int selectedCardId)
	{
		// Party modes act on the slot in PartyCardSelectViewer.SelectPartyNo. Nothing changes when
		// that slot's card id is negative or the same card is chosen again.
		if (m_ViewMode == CardSceneLayouter.ViewMode.PartyChange || m_ViewMode == CardSceneLayouter.ViewMode.Vilalins)
		{
			int selectPartyIndex = PartyCardSelectViewer.SelectPartyNo;
			int selectOriginCardId = CurrentSelectedPartyCardIdList[selectPartyIndex];

			if (selectOriginCardId < 0 || selectOriginCardId == selectedCardId)
			{
				return;
			}

			// Only the four slots 0 to 3 are checked, so the list needs at least four entries. If
			// the chosen card sits in another slot, that slot receives the old card of the
			// selected slot. For example, party [5,7,9,2] with slot 0 selected and 9 tapped
			// becomes [9,7,5,2], with callbacks (2,5) and then (0,9).
			for (int i = 0; i < 4; i++)
			{
				if (i == selectPartyIndex)
				{
					continue;
				}
				int objCardId = CurrentSelectedPartyCardIdList[i];
				if (objCardId == selectedCardId)
				{
					CurrentSelectedPartyCardIdList[i] = selectOriginCardId;
					if (OnChangedPartyCardCallback != null)
					{
						OnChangedPartyCardCallback(i, selectOriginCardId);
					}
					break;
				}
			}
			CurrentSelectedPartyCardIdList[selectPartyIndex] = selectedCardId;
			if (OnChangedPartyCardCallback != null)
			{
				OnChangedPartyCardCallback(selectPartyIndex, selectedCardId);
			}

			// All marks are cleared first. Then each slot's order goes to the first node with that
			// slot's card id.
			for (int i = 0; i < m_CardNodeList.Count; i++)
			{
				CardSelectNode node = (CardSelectNode)m_CardNodeList.GetNode(i);
				if (node != null)
				{
					node.SetSelectedOrder(-1);
				}
			}

			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < m_CardNodeList.Count; j++)
				{
					CardSelectNode node = (CardSelectNode)m_CardNodeList.GetNode(j);
					if (node == null)
					{
						continue;
					}
					if (node.CardId == CurrentSelectedPartyCardIdList[i])
					{
						node.SetSelectedOrder(i);
						break;
					}
				}
			}
		}
		else
		{
			// Normal mode: exactly the nodes whose id matches get order 0, the rest get -1, and
			// then the callback reports the new main card.
			CurrentSelectedMainCardId = selectedCardId;

			for (int i = 0; i < m_CardNodeList.Count; i++)
			{
				CardSelectNode node = (CardSelectNode)m_CardNodeList.GetNode(i);
				if (node != null)
				{
					if (node.CardId == CurrentSelectedMainCardId)
					{
						node.SetSelectedOrder(0);
					}
					else
					{
						node.SetSelectedOrder(-1);
					}
				}
			}

			if (OnChangedMainCardCallback != null)
			{
				OnChangedMainCardCallback(CurrentSelectedMainCardId);
			}
		}
	}

	/*
	 * @breaf カードレア度取得処理
	 */
	private Int64 GetCardRality(IAppListNode n)
	{
		// Sort key: the Rare value of the card's master entry.
		CardSelectNode node = (CardSelectNode)n;
		if (node != null)
		{
			CardMasterData masterData = CardMasterData.GetMasterData(node.CardId);
			return masterData.Rare;
		}
		return 0;
	}

	/*
	 * @breaf カードスキルレベル取得処理
	 */
	private Int64 GetCardSkillLevel(IAppListNode n)
	{
		CardSelectNode node = (CardSelectNode)n;
		if (node != null)
		{
			UserCardData userCard = UserCardData.GetUserCardData(node.CardId);
			// User card entries with a negative card_id yield 0. This also applies to
			// GetCardSkillCount, GetCardAcquiredDate, GetCardSpecial and GetPossessingCard.
			if (userCard.card_id >= 0)
			{
				return userCard.GetSkillLevel();
			}
		}
		return 0;
	}

	/*
	 * @breaf カードスキル使用回数取得処理
	 */
	private Int64 GetCardSkillCount(IAppListNode n)
	{
		CardSelectNode node = (CardSelectNode)n;
		if (node != null)
		{
			UserCardData userCard = UserCardData.GetUserCardData(node.CardId);
			if (userCard.card_id >= 0)
			{
				return userCard.SkillUseCount;
			}
		}
		return 0;
	}

	/*
	 * @breaf カード入手日時取得処理
	 */
	private Int64 GetCardAcquiredDate(IAppListNode n)
	{
		CardSelectNode node = (CardSelectNode)n;
		if (node != null)
		{
			UserCardData userCard = UserCardData.GetUserCardData(node.CardId);
			if (userCard.card_id >= 0)
			{
				// insert_date is parsed and turned into an Int64 with ToBinary so it can serve as
				// a sort key.
				return DateTime.Parse(userCard.insert_date).ToBinary();
			}
		}
		return 0;
	}

	/*
	 * @breaf カード特別取得処理
	 */
	private Int64 GetCardSpecial(IAppListNode n)
	{
		CardSelectNode node = (CardSelectNode)n;
		if (node != null)
		{
			UserCardData userCard = UserCardData.GetUserCardData(node.CardId);
			if (userCard.card_id >= 0)
			{
				return GetCardSpecialPriority(userCard.card_id);
			}

		}
		return 0;
	}

	/*
	 * @breaf	所持カード判定取得処理
	 */
	private Int64 GetPossessingCard(IAppListNode n)
	{
		// Returns 1 when the user card entry has a non-negative card_id, otherwise 0. Sort uses it
		// in the final ownership pass.
		CardSelectNode node = (CardSelectNode)n;
		if (node != null)
		{
			UserCardData userCard = UserCardData.GetUserCardData(node.CardId);
			if (userCard.card_id >= 0)
			{
				return 1;
			}
		}
		return 0;
	}

	/*
	 * @breaf	現在設定中のメインカードID取得処理
	 */
	private int GetCurrentMainCardId()
	{
		return SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetMainCardId();
	}

	/*
	 * @breaf	現在設定中のパーティカードID取得処理
	 */
	private int GetPartyCardId(int no)
	{
		// Only party slots 0 to 4 are accepted; any other slot number returns -1.
		if (no < 0 || no >= 5)
		{
			return -1;
		}
		return SingletonBase<PuzzleStageSelectInfo>.GetInstance().GetPartyCard(no).m_CardData.CardId;
	}

	/// <summary>
	/// Packs five event weights, each 0 or 2, into decimal digits in the order IP, Point, Infinity,
	/// Villains, Drop, then multiplies by 100000 and adds card_id. For example, IP and Drop active
	/// gives 20002, then 2000200000, and with card 123 the result is 2000200123. Card id breaks
	/// ties only while it stays below 100000.
	/// </summary>
	public static long GetCardSpecialPriority(int card_id)
	{
		long all_event_power = GetCardSpecialPriorityByEvent(AppDefine.EventType.IP, card_id);
		long point_event_power = GetCardSpecialPriorityByEvent(AppDefine.EventType.Point, card_id);
		long infinity_event_power = GetCardSpecialPriorityByEvent(AppDefine.EventType.Infinity, card_id);
		long villains_event_power = GetCardSpecialPriorityByEvent(AppDefine.EventType.Villains, card_id);
		long drop_event_power = GetCardSpecialPriorityByEvent(AppDefine.EventType.Drop, card_id);
		long power = (((all_event_power * 10 + point_event_power) * 10 + infinity_event_power) * 10 + villains_event_power) * 10 + drop_event_power;
		power *= 100000;

		power += card_id;
		return power;
	}

	// 現在有効なイベントでのスペシャルスキル優先度を取得
	public static long GetCardSpecialPriorityByEvent(AppDefine.EventType event_type, int card_id)
	{
		// Returns 0 when no event of this type is active, the event has no special skill group, or
		// the card has no special skill in it. Otherwise it returns 2.
		EventInfo eventInfo = SingletonBase<EventInfoManager>.GetInstance().GetActiveEventInfo(event_type);
		if (eventInfo == null)
		{
			return 0;
		}

		SpecialSkillManager.EventGroup event_special = SingletonBase<SpecialSkillManager>.GetInstance().GetEventSpecialSkillDatas(eventInfo.id);
		if (event_special == null)
		{
			return 0;
		}

		if (!event_special.IsHaveSpecialSkill(card_id))
		{
			return 0;
		}

		const long EVENT_POWER = 2;
		return EVENT_POWER;
	}
}
