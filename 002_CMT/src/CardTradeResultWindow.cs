/*
 * Shows the outcome of a card trade. Init reads the before and after medal counts and the traded
 * card list from the init data, each key optional with a default, and totals the trade_num values.
 * A total of 1 shows a single card icon. A larger total fills a grid with one icon per traded
 * card. Any other total is logged with both panels hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// カード交換結果ウィンドウ.
/// </summary>
public class CardTradeResultWindow : PopupWindowBase
{
	public class InitParameter : BaseParameter
	{
		// カードID
		public const int CardId = 2;
		// 交換前在庫数
		public const int BeforeStockNum = 3;
		// 交換前メダル枚数
		public const int BeforeMedalNum = 4;
		// 交換後在庫数
		public const int AfterStockNum = 5;
		// 交換後メダル枚数
		public const int AfterMedalNum = 6;
		// カード交換前後のデータ
		public const int ChangeCardDataList = 7;
	}

	/// <summary>
	/// Element 0 is the single-card panel and element 1 the multi-card grid.
	/// </summary>
	[SerializeField] private RectTransform[] m_TransCardPanels = null;
	[SerializeField] private CardIconViewer m_CardIconViewer = null;
	[SerializeField] private Image m_IconImage = null;
	ThumbnailLoader m_IconLoader;
	[SerializeField] private Text m_BeforeMedalNumText = null;
	[SerializeField] private Text m_AfterMedalNumText = null;
	[SerializeField] private GameObject m_CardIconNode = null;
	[SerializeField] private GameObject m_CardIconParentObj = null;

	private List<ChangeCardData> m_ChangeCardDataList;
	/// <summary>
	/// 初期化
	/// </summary>
	public override void Init(Dictionary<int, object> initData)
	{
		base.Init(initData);

		int cardId = -1;
		if (initData.ContainsKey(InitParameter.CardId))
		{
			cardId = (int)initData[InitParameter.CardId];
		}

		int beforeStockNum = 1;
		if (initData.ContainsKey(InitParameter.BeforeStockNum))			//交換前のカード在庫数
		{
			beforeStockNum = (int)initData[InitParameter.BeforeStockNum];
		}

		int beforeMedalNum = 1;
		if (initData.ContainsKey(InitParameter.BeforeMedalNum))			//交換前のメダル枚数
		{
			beforeMedalNum = (int)initData[InitParameter.BeforeMedalNum];
		}

		int afterStockNum = 1;
		if (initData.ContainsKey(InitParameter.AfterStockNum))			//交換後のカード在庫数
		{
			afterStockNum = (int)initData[InitParameter.AfterStockNum];
		}

		int afterMedalNum = 1;
		if (initData.ContainsKey(InitParameter.AfterMedalNum))			//交換後のメダル枚数
		{
			afterMedalNum = (int)initData[InitParameter.AfterMedalNum];
		}

		if (initData.ContainsKey(InitParameter.ChangeCardDataList))                   // カードを残す表示のカードリストのデータ
		{
			this.m_ChangeCardDataList = (List<ChangeCardData>)initData[InitParameter.ChangeCardDataList];
		}

		// Example: entries with trade_num 2 and 3 total 5, which takes the grid branch. A missing
		// or empty list totals 0 and reaches the logging branch.
		int tradeNum = 0;
		if (this.m_ChangeCardDataList != null)
		{
			for (int i = 0; i < this.m_ChangeCardDataList.Count; i++)
			{
				tradeNum += this.m_ChangeCardDataList[i].trade_num;
			}
		}

		if (tradeNum == 1)
		{
			// カード表示
			this.m_TransCardPanels[0].gameObject.SetActive(true);
			this.m_TransCardPanels[1].gameObject.SetActive(false);
			if (m_CardIconViewer != null)
			{
				// Uses the first entry's card id.
				m_CardIconViewer.SetCardId(this.m_ChangeCardDataList[0].card_id);
			}
		}
		else if (tradeNum > 1)
		{
			// 残すカードは量表示
			this.m_TransCardPanels[0].gameObject.SetActive(false);
			this.m_TransCardPanels[1].gameObject.SetActive(true);
			this.CreateCardIcon();
		}
		else
		{
			Log.e(string.Format("TradeNum{0}", tradeNum));
			this.m_TransCardPanels[0].gameObject.SetActive(false);
			this.m_TransCardPanels[1].gameObject.SetActive(false);
		}

		// メダル枚数
		m_BeforeMedalNumText.text = beforeMedalNum.ToString();
		m_AfterMedalNumText.text = afterMedalNum.ToString();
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

		// A template that sits in the scene is moved under the window and hidden. This keeps it
		// out of m_CardIconParentObj, whose children are destroyed next, and keeps it from showing
		// as an icon.
		if (m_CardIconNode.scene.name != null)
		{
			m_CardIconNode.transform.SetParent(this.transform, false);
			m_CardIconNode.gameObject.SetActive(false);
		}

		InfinityPuzzleUtility.DestroyChildren(m_CardIconParentObj.transform as RectTransform);

		// One copy per traded card: an entry with trade_num 3 yields three icons. Each loads that
		// card's thumbnail into the first Image found in the copy.
		m_ChangeCardDataList.ForEach(l =>
		{
			for (int i = 0; i < l.trade_num; ++i)
			{
				GameObject _go = GameObject.Instantiate(m_CardIconNode);
				if (_go != null)
				{
					_go.transform.SetParent(this.m_CardIconParentObj.transform, false);
					_go.SetActive(true);
					Image _image = _go.GetComponentInChildren<Image>();
					if (_image != null)
					{
						ThumbnailLoader _thumb = new ThumbnailLoader();
						_thumb.SetTarget(_image);
						if (_thumb != null)
							_thumb.LoadThumbnail(AppDefine.PresentKind.Card, AppDefine.ItemCategory.None, l.card_id, false);
					}
				}
			}
		});
	}

	/// <summary>
	/// ウィンドウを閉じる.
	/// </summary>
	public void OnClickClose()
	{
        SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
	}

}
