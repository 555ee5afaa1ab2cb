/*
 * Shows a confirmation popup for trading medals for one card and, on Yes, sends the purchase to
 * the server. Init reads the card id from the init dictionary, draws the card icon, and finds the
 * matching entry in the medal trade shop. It keeps that entry in m_TargetShopItem for the Yes
 * handler. PurchaseCard waits for the API manager to go idle and makes at most three attempts. On
 * success it queues a present-count refresh and opens an OK popup whose action closes this window.
 * onClose receives false on both the No path and the post-purchase close path.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CardPurchaseWindow : PopupWindowBase {

	public class InitParameter : BaseParameter {
		/// <summary>
		/// Dictionary key under which Init expects the card id as an int.
		/// </summary>
		public const int CardId = 2;
	}	

	[SerializeField]
	CardIconViewer	m_CardIconViewer;

	[SerializeField]
	Text			m_CurrentMedalNumText;
	
	[SerializeField]
	Text			m_TradedMedalNumText;

	// 交換対象のショップ商品情報
	ShopItemData	m_TargetShopItem;

	public UnityAction<bool>	onClose;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="initData"></param>
	public override void Init(Dictionary<int, object> initData) {
		
		base.Init(initData);

		// A missing key leaves -1, which is looked up like any other id; the CardId < 0 check
		// below is what ends Init when no card data results, leaving the texts unset.
		int cardId = -1;
		if(initData.ContainsKey(InitParameter.CardId)) {
			cardId = (int)initData[InitParameter.CardId];
		}
		
		// カードデータ取得
		CardMasterData cardData = CardMasterData.GetMasterData(cardId);
		
		// カードデータがなかったので終了
		if(cardData.CardId < 0) {
			return;
		}

		if(m_CardIconViewer != null) {
			// カードアイコンの設定
			m_CardIconViewer.SetCardId(cardData.CardId);
		}

		// 所持メダル枚数
		int currentMedalNum = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetUserItemNum(40002);

		// メダル交換ショップ一覧を取得
		ShopData shopData = (ShopData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.item_shop_data];
		List<ShopItemData> exchangeShopItems = shopData.FetchShopItems(ShopID.MedalCharaTradeShop);
		// Matches the shop entry by obj_id against the card id, and the first match wins if
		// several share it; null when the card is not in the trade shop, which the text setup
		// below handles.
		m_TargetShopItem = exchangeShopItems.Find(t => t.obj_id == cardData.CardId);

		m_CurrentMedalNumText.text = currentMedalNum.ToString();
		if(m_TargetShopItem != null) {
			// Shows the balance after the trade, e.g. 120 held and a price of 50 gives 70; the
			// value is not clamped, so it can show a negative number.
			m_TradedMedalNumText.text = (currentMedalNum - m_TargetShopItem.purchase_value).ToString();
		} else {
			m_TradedMedalNumText.text = currentMedalNum.ToString();
		}
	}

	public void OnClickYes() {

		// Touch stays off while the request runs; PurchaseCard turns it back on only after the
		// last failed attempt.
		this.SetTouchEnable(false);
		StartCoroutine(PurchaseCard(m_TargetShopItem.id, 1, 0));
	}

	//閉じるが押された
	public void OnClickNo() {

		if(onClose != null) {
			onClose(false);
		}
		//閉じるアニメ
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
	}

	private IEnumerator PurchaseCard(int id, int num, int time) {

		Connections connection = new Connections();
		// Quantity is the num argument, 1 from OnClickYes; the returned packet number is how the
		// result is looked up once the API manager is idle.
		int packetNum = connection.PaymentItem(id, num, false, 0);

		while(SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) {
			yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
		}

		yield return new WaitForEndOfFrame();

		// パケットがキャンセルされていたらなにもしない
		if (HTTP.PacketCanceled(packetNum)) yield break;

		// time counts attempts from 0, so attempts 0, 1 and 2 are made; after the third failure
		// touch is restored and the window stays open.
		if( HTTP.PacketSuccession(packetNum) == false ) {
			// 3回失敗したらあきらめる(タッチ可能
			if( time >= 2){
				this.SetTouchEnable(true);
				yield break;
			}

			// Each retry is a new coroutine on this window with time+1, and this one ends at once.
			StartCoroutine(PurchaseCard(m_TargetShopItem.id, num, time+1));
			yield break;
		}

		// The present-count refresh is handed to AppSystemManager rather than started on this
		// window, and the result popup opens without waiting for it.
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(this.UpdatePresentCount());

		// TempInitParam is a shared dictionary, so it is cleared before filling key 0 (title), key
		// 1 (message) and key 2 (an Action that reports onClose(false) and pops one window).
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(0, "交換結果");
		PopupWindowManager.TempInitParam.Add(1, "メダルをカードと交換しました。\n\nカードはプレゼントボックスに送られます。");
		PopupWindowManager.TempInitParam.Add(2, 
			(Action)(() => {
				if(onClose != null) {
					onClose(false);
				}

				//　ウィンドウを閉じます
				SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
			}));
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.Ok, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
	}

	private IEnumerator UpdatePresentCount() {

		Connections connection = new Connections();
		// Nothing here reads the fetched count; the success check ends the coroutine either way.
		int packetNum = connection.FetchPresentCount();

		while(SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) {
			yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
		}

		yield return new WaitForEndOfFrame();

		if( HTTP.PacketSuccession(packetNum) == false ) {
			yield break;
		}
	}
}
