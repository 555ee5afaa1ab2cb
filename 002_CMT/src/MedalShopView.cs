/*
 * Lists the user's cards as selectable rows for trading and keeps the totals in step. Prepare
 * builds the filter-and-sort dictionary once, rebuilds every row from UserCardData in the chosen
 * order, resets the totals and scrolls to the top. DispTradeNum and CheckTradeNum add up the
 * exchange counts of the toggled rows, and that sum decides whether the trade button can be
 * touched. OnCardSellTrade sends those rows to the CardTrade popup, whose completion sets the
 * parent window's prepare flag. OnSort lets the user replace the dictionary and then rebuilds the
 * list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MedalShopView : MonoBehaviour {

	[SerializeField]
	private TouchScrollRect m_ScrollRect;
	[SerializeField]
	private GameObject _nodePrefab;
	/// <summary>
	/// The cap used by CheckTradeNum. With 8 already counted and 3 more requested, 11 - 10 = 1 is
	/// reported as over; totals up to 10 report 0.
	/// </summary>
	private const int D_MAX_SELL_NUM = 10;	//最大売却可能数．必ず同時売却が可能な数にすること．
	private List<CardToMedalNode> _nodeList = new List<CardToMedalNode>();

	[SerializeField]
	private Text m_TradeNumText;	private int m_TradeNum;

	[SerializeField]
	private NumberViewer m_MedalNumText;
	private int m_CurrentMedalNum;
	private int m_TradeMedalNum;

	[SerializeField]
	private ExclusionButton m_TradeButton;
	[SerializeField]
	private CardTradeNumSelectWindow m_Parent;
	[SerializeField]
	private ExclusionButton m_SellButton;
	[SerializeField]
	private Text m_FilterAndSortButtonText;
	private float m_CurrentScrollPosition;
	private float check_time1;
	private float check_time;
	private bool isRunning;

	/// <summary>
	/// Maps each skill type id to true, plus CardSceneLayouter.ViewOrderKey to the chosen sort
	/// type. Prepare builds it once, and the sorting popup's result replaces it.
	/// </summary>
	Dictionary<int, object> m_VisibleSkillAndSortType;

	public void Init()
	{
		m_CurrentScrollPosition = 1f;
		isRunning = false;
	}

	public void Prepare(System.Action callback)
	{
		m_CurrentScrollPosition = 1f;
		if (m_VisibleSkillAndSortType == null)
		{
			// 表示カード設定を初期化
			m_VisibleSkillAndSortType = new Dictionary<int, object>();
			var skillTypes = SkillTypeData.DataList;
			if (skillTypes != null)
			{
				foreach (var skillType in skillTypes)
				{
					// Dictionary.Add throws on a repeated key, so skill type ids must be distinct
					// and none may equal ViewOrderKey.
					m_VisibleSkillAndSortType.Add(skillType.SkillTypeId, true);
				}
			}
			// 並び順設定を初期化
			m_VisibleSkillAndSortType.Add(CardSceneLayouter.ViewOrderKey, CardSceneLayouter.ViewOrderSortType.Rarity);
		}

		m_SellButton.SetTouchActive(false);
		SetTradeNum(0);
		SetMedalNum(0);
		SetupList();
		m_SellButton.SetTouchActive(true);

		DispTradeNum();

		// Prepare set the stored position to 1 above, so this always scrolls to the top and
		// discards any position kept by SaveScrollPosition.
		ResetScrollPosition();

		if (callback != null)
		{
			callback();
		}
	}

	private void SetupList()
	{
		for (int i = 0; i < _nodeList.Count; i++)
		{
			// Old rows are destroyed and the scroll content is cleared before rebuilding, so
			// repeated calls do not stack rows.
			Destroy(_nodeList[i].gameObject);
		}
		_nodeList.Clear();

		m_ScrollRect.ClearAll(true);
		List<UserCardData> list = new List<UserCardData>(UserCardData.UserCardDataList);
		list = UserCardData.Sort(list, (CardSceneLayouter.ViewOrderSortType)m_VisibleSkillAndSortType[CardSceneLayouter.ViewOrderKey], m_VisibleSkillAndSortType);
		UpdateSortButtonTextBySortType((CardSceneLayouter.ViewOrderSortType)m_VisibleSkillAndSortType[CardSceneLayouter.ViewOrderKey]);
		foreach (UserCardData data in list)
		{
			GameObject obj = Instantiate(_nodePrefab);
			CardToMedalNode node = obj.GetComponent<CardToMedalNode>();
			// A card whose node Init returns false gets no row, and its instance is destroyed at
			// once.
			if (!node.Init(data, gameObject))
			{
				Destroy(obj);
				continue;
			}

			node.transform.SetParent(m_ScrollRect.content, false);

			_nodeList.Add(node);
		}
	}

	public void ScrollRockUntilOpenEnd()
	{
		if (!m_Parent.isScrollRock)
		{
			return;
		}

		if (m_ScrollRect == null)
		{
			return;
		}

		m_ScrollRect.verticalNormalizedPosition = 1;
	}


	public void SaveScrollPosition()
	{
		m_CurrentScrollPosition = m_ScrollRect.verticalNormalizedPosition;
	}

	public void ResetScrollPosition()
	{
		m_ScrollRect.verticalNormalizedPosition = m_CurrentScrollPosition;
	}
		
	private void SetTradeNum(int num)
	{
		m_TradeNum = num;
		m_TradeNumText.text = m_TradeNum.ToString();
	}

	private void SetMedalNum(int num)
	{
		int user_medal_num = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetUserItemNum(40002);
		m_CurrentMedalNum = user_medal_num;
		// The displayed value is the current holding alone; the sum from the toggled rows goes
		// only into m_TradeMedalNum.
		m_TradeMedalNum = m_CurrentMedalNum + num;

		m_MedalNumText.SetValue(m_CurrentMedalNum);
	}

	public void DispTradeNum()
	{
		int num = 0;
		foreach(CardToMedalNode node in _nodeList)
		{
			if (node.m_ToggleFlg)
			{
				// Only toggled rows count. For example, toggled rows with 2 and 3 give a trade
				// count of 5 and a touchable trade button, while no toggled rows give 0 and
				// disable it.
				num += node.m_EffectiveExchangeNum;
			}
		}

		SetTradeNum(num);
		DispTradeMedalNum();

		//１個でも交換が出来たら交換ボタンは表示
		if (m_TradeNum > 0)
		{
			m_TradeButton.SetTouchActive(true);
		}
		else
		{
			m_TradeButton.SetTouchActive(false);
		}
	}

	public int CheckTradeNum(int num)
	{
		DispTradeNum();
		int CurrentTradeNum = num + m_TradeNum;
		int OverNum = Mathf.Max(0,CurrentTradeNum - D_MAX_SELL_NUM);
		return OverNum;
	}

	public void DispTradeMedalNum()
	{
		int num = 0;
		foreach (CardToMedalNode node in _nodeList)
		{
			if (node.m_ToggleFlg)
			{
				num += node.m_CurrentMedalNum;
			}
		}
		SetMedalNum(num);
	}

	public void OnCardSellTrade()
	{
		if (SingletonMonoBehaviour<PopupWindowManager>.GetInstance().IsAnimationAnyWindow())
		{
			return;
		}

		List<ChangeCardData> sell_list = new List<ChangeCardData>();

		foreach (CardToMedalNode node in _nodeList)
		{
			if (node.m_ToggleFlg)
			{
				ChangeCardData data = new ChangeCardData();
				data.card_id = node.m_CardId;
				data.trade_num = node.m_EffectiveExchangeNum;
				sell_list.Add(data);
			}
		}

		PopupWindowManager.TempInitParam.Clear();
		// The CardTrade popup receives the list under key 6 and OnTradedCard under key 4. A row
		// with its toggle set is included even if its exchange count is 0.
		PopupWindowManager.TempInitParam.Add(6, sell_list);
		PopupWindowManager.TempInitParam.Add(4, new System.Action(OnTradedCard));

		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.CardTrade, PopupWindowManager.TempInitParam);
	}

	private void OnTradedCard()
	{
		m_Parent.SetPrePareFlg(true);
	}

	public void OnSort()
	{
		// The cast through object and as yields null when the popup is not a CardSortingWindow. In
		// that case no callback is set and the list stays as it was.
		var window = (object)SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWithNewLayer(PopupWindowManager.PopupKind.CardSorting, m_VisibleSkillAndSortType) as CardSortingWindow;
		if(window != null)
		{
			window.OnClosedCallback = OnSelectedSortType;
		}
	}

	private void OnSelectedSortType(Dictionary<int, object> sortTypeDic)
	{
		m_VisibleSkillAndSortType = sortTypeDic;

		// The list is rebuilt from the new dictionary, but unlike Prepare, the trade and medal
		// totals are not reset here.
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
		string textByType = string.Empty;

		switch(CurrentSortType)
		{
			case CardSceneLayouter.ViewOrderSortType.OrderOfGet:
				textByType = "入手順";
				break;
			case CardSceneLayouter.ViewOrderSortType.Rarity:
				textByType = "レア度";
				break;
			case CardSceneLayouter.ViewOrderSortType.SkillLevel:
				textByType = "スキルレベル";
				break;
			case CardSceneLayouter.ViewOrderSortType.SkillCount:
				textByType = "スキル使用回数";
				break;
			case CardSceneLayouter.ViewOrderSortType.Special:
				textByType = "イベントスキル";
				break;
		}

		SetSortButtonText(textByType);
	}
}
