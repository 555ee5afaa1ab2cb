/*
 * One row of a card exchange list. Init fills in the card icon, name and price, keeps the exchange
 * callback and decides whether the exchange button can be touched. OnClickButton checks the price
 * again against the current shop data, then opens a purchase popup. When that popup closes, its
 * result flag is passed to the stored callback together with this node, so the owner knows which
 * row was exchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardShopNode : MonoBehaviour {

	[SerializeField]
	private CardIconViewer m_Icon;
	[SerializeField]
	private Text m_NameText;
	[SerializeField]
	private NumberViewer m_Price;
	[SerializeField]
	private ExclusionButton m_ExchangeButton;
	[SerializeField]
	private Image m_ButtonImage;
	[SerializeField]
	private Image m_Background;

	private UnityEngine.Events.UnityAction<CardShopNode, bool> _onExchange;
	private int m_CardId = -1;
	public int CardId { get { return m_CardId; } }

	public void Init(int cardId, int price, bool collected, bool levelMax, UnityEngine.Events.UnityAction<CardShopNode, bool> onExchange)
	{
		_onExchange = onExchange;

		Log.i("price" + price);

		m_CardId = cardId;
		m_Icon.SetCardId(m_CardId);
		m_Price.SetValue(price);

		int user_medal_num = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetUserItemNum(40002);
		// All three conditions must hold. For example, a price of 50 with 40 of item 40002 held
		// leaves the button untouchable even for a collected card.
		if(price <= user_medal_num && collected && !levelMax)
		{
			m_ExchangeButton.SetTouchActive(true);
		}
		else
		{
			m_ExchangeButton.SetTouchActive(false);
		}

		CardMasterData card_data = CardMasterData.GetMasterData(CardId);
		if(card_data.CardId >= 0)
		{
			m_NameText.text = card_data.CharaName;
		}
	}

	public void OnClickButton()
	{
		int user_medal_num = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetUserItemNum(40002);

		var shop = (ShopData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.item_shop_data];
		var shopItem = shop.FetchShopItems(ShopID.MedalCharaTradeShop);

		// The price checked here comes from the current MedalCharaTradeShop entry for this card,
		// not from the price passed to Init. If no entry is found, the same shortage popup is
		// shown.
		ShopItemData item = shopItem.Find(t => t.obj_id == CardId);

		if (item == null||user_medal_num < item.purchase_value)
		{
			PopupWindowManager.TempInitParam.Clear();
			PopupWindowManager.TempInitParam.Add(1, "メダルが不足しています。");
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.Ok, PopupWindowManager.TempInitParam);
			return;
		}

		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(2, CardId);
		var window = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.CardPurchase, PopupWindowManager.TempInitParam) as CardPurchaseWindow;
		window.onClose = (isOk) => 
		{
			if (_onExchange != null)
			{
				_onExchange(this, isOk);
			}
		};
	}
}
