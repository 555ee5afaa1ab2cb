/*
 * Popup shop for one kind of puzzle item paid for with gems. ConnectAndOpen packs the item kind
 * (key 0) and an optional callback (key 2) into the shared TempInitParam, then pushes or opens the
 * window. Init filters the normal shop to entries for that item and fills the scroll list with
 * ItemPurchaseNode rows. It also shows the held count, icon and description. A row's purchase goes
 * through OnPurchase, which checks the gem balance and opens a confirm popup. Confirmation runs
 * MakePayment, which makes at most three attempts and then opens the purchase result popup with
 * the stored callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

public class ItemsShopWindow : PopupWindowBase {
	[SerializeField] private AppScrollRect m_ScrollRect;
	[SerializeField] private GameObject m_NodePrefab;
	[SerializeField] private Image m_ItemIcon;
	/// <summary>
	/// Created on the first Init that has an icon target and reused by later Inits.
	/// </summary>
	private ThumbnailLoader m_IconLoader;
	[SerializeField] private Text m_ItemAmount;
	[SerializeField] private Text m_ItemInfo;				// アイテム説明文

	private List<ItemPurchaseNode> m_NodeList;

	private AppDefine.PuzzleItemKind m_Kind;

	/// <summary>
	/// Server obj_kind and obj_id for m_Kind; the shop filter, icon, held count and description all
	/// read from it, so UpdateUserItemAmount and Open depend on Init having reached the point where
	/// it is set.
	/// </summary>
	private ClientServerEnumBinder m_Binder;

	private	Action m_Callback;

	/// <summary>
	/// Kept so that a payment failing three times can restore touch on the confirm window.
	/// </summary>
	private PopupWindowBase m_PurchaseConfirmWindow;

	/// <summary>
	/// 購入ウインドウを開く
	/// </summary>
	/// <param name="isPush">Is push.</param>
	/// <param name="itemKind">Item kind.</param>
	public static void ConnectAndOpen(bool isPush, AppDefine.PuzzleItemKind itemKind, Action callback = null) {
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(0, itemKind);
		// Key 2 is added only when a callback is given, which is why Init checks ContainsKey(2).
		if( callback != null )
			PopupWindowManager.TempInitParam.Add(2, callback);
		
		if (isPush) {
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.ItemsShop,
				PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);

		} else {
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(
				PopupWindowManager.PopupKind.ItemsShop, PopupWindowManager.TempInitParam, 
				PopupWindowManager.WindowBackType.Default);
		}
	}

	public override void Init(Dictionary<int, object> initData) {
		// The base receives null, not initData; key 0 must be present and hold an
		// AppDefine.PuzzleItemKind for the cast below.
		base.Init(null);
		if (initData == null) {
			return;
		}

		this.m_Kind = (AppDefine.PuzzleItemKind)initData[0];
	
		// 通常商品
		ShopData shopData = (ShopData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.item_shop_data];
		if (shopData == null) {
			return;
		}
		List<ShopItemData> listShop = shopData.FetchShopItems(ShopID.NormalShop);
		if (listShop == null) {
			return;
		}

		// バインダーを作成しておく
		m_Binder = ClientServerEnumConversion.Convert(this.m_Kind);

		// Keeps entries whose server kind and id match the binder; Where and ToList give an empty
		// list, not null, when none match.
		var listSelected = listShop.Where(x => x.obj_kind == m_Binder.obj_kind && x.obj_id == m_Binder.obj_id).ToList();
		if (listSelected != null && listSelected.Count > 0) {
			var item = listSelected[0];
			// Pads the list to nine rows with CopyShop(i + 1) copies of the first match, e.g. one
			// match adds copies for arguments 2 through 9, giving nine; null copies are skipped,
			// and nine or more matches add nothing.
			for (int i = listSelected.Count; i < 9; i++) {
				var tempItem = item.CopyShop(i + 1);
				if (tempItem == null) { continue; }
				listSelected.Add(tempItem);
			}
		}
		// UI
		this.SetList(listSelected);
		this.UpdateUserItemAmount();
		// アイテムアイコン
		if (this.m_ItemIcon != null) {
			if (this.m_IconLoader == null) {
				this.m_IconLoader = new ThumbnailLoader();
				this.m_IconLoader.SetTarget(this.m_ItemIcon);
			}
			// The icon is loaded by the binder's server kind and id, not by m_Kind.
			this.m_IconLoader.LoadThumbnail((ObjKind)m_Binder.obj_kind, m_Binder.obj_id);
		}

		// The description key comes from the same obj_id-to-PuzzleItem cast used for the held
		// count.
		PuzzleItem itemType = (PuzzleItem)(m_Binder.obj_id);
		SystemTextManager.Keywords infoId = ClientServerEnumConversion.ConvertPuzzleItemToKeywords(itemType);
		this.m_ItemInfo.text = SystemTextManager.GetText(infoId);


		if(initData.ContainsKey(2)) {
			m_Callback = (Action)initData[2];
		}
	}
		
	private void UpdateUserItemAmount() {
		// 所持アイテム数
		UserItemData userItemData = (UserItemData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_item_data];
		this.m_ItemAmount.text = userItemData.PuzzleItemCount((PuzzleItem)(this.m_Binder.obj_id)) + "";
	}

	protected virtual void SetList(List<ShopItemData> listData) {
		if (this.m_NodePrefab == null ) {
			return;
		}
		// Null or empty input builds no rows and leaves m_NodeList as it was, which is null on the
		// first Init.
		if (listData == null || listData.Count <= 0) {
			return;
		}
		
		this.m_NodeList = new List<ItemPurchaseNode>();
		
		foreach( ShopItemData v in listData ) {
			GameObject obj = Instantiate(this.m_NodePrefab, Vector3.zero, Quaternion.identity) as GameObject;
			if (obj == null) { continue; }
			// The row joins the scroll view before its component is read, so an instance without
			// ItemPurchaseNode still appears but is not tracked in m_NodeList.
			this.m_ScrollRect.AddNode(obj);
			ItemPurchaseNode node = obj.GetComponent<ItemPurchaseNode>();
			if (node != null) {
				node.Init(this, v);
				this.m_NodeList.Add(node);
			}
		}
	}

	public override void Open(bool isFast = false) {
		// ノードの状態を変更する
		if (this.m_NodeList != null) {
			for (int i = 0, max = this.m_NodeList.Count; i < max; i++) {
				m_NodeList[i].CheckOverNum();
			}
		}

		if (this.m_ScrollRect != null) {
			// Auto-scroll stays locked during the open animation and is released in
			// OnOpenAnimationEnd; SetViewPage(0) starts the list at its top row.
			this.m_ScrollRect.IsAutoScrollLock = true;
			// 最上位はスクロールしない
			this.m_ScrollRect.SetViewPage(0, false);
		}
		this.UpdateUserItemAmount();
		base.Open(isFast);
	}

	protected override void OnOpenAnimationEnd() {
		base.OnOpenAnimationEnd();
		if (this.m_ScrollRect != null) {
			this.m_ScrollRect.IsAutoScrollLock = false;
		}		
	}


	public void OnPurchase(ShopItemData info) {
			
		//所持ジェムを取得
		UserInfo userInfo = (UserInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info];
			
		// Example: 100 gems and a price of 120 gives -20, so the lack-of-gems popup opens instead
		// of the confirm.
		if (userInfo.totalGem - info.purchase_value < 0) {
			PopupWindowManager.TempInitParam.Clear();
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.LackGem, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
			return;
		}
		//購入確認開く
		Action<object> purchaseConfirm = this.OnPurchaseConfirm;
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(0, info);
		PopupWindowManager.TempInitParam.Add(1, ObjKind.Item);
		PopupWindowManager.TempInitParam.Add(2, purchaseConfirm);
		this.m_PurchaseConfirmWindow = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.PurchaseConfirm, 
			PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
	}

	private void OnPurchaseConfirm(object data) {
		ShopItemData	info = (ShopItemData)data;
		// The payment coroutine and its retries run on AppSystemManager, not on this window.
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(this.MakePayment(info, 0));
	}


	private IEnumerator MakePayment(ShopItemData data, int time) {
		
		Connections connection = new Connections();
		// The quantity sent is the entry's obj_value.
		int packetNum = connection.PaymentItem(data.id, data.obj_value, false, 0);
		
		while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) {
			yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
		}
			
		yield return new WaitForEndOfFrame();
			
		connection = null;
		
		if (HTTP.PacketSuccession(packetNum) == false) {
			
			// 3回失敗したらあきらめる
			if (time >= 2){
				if (this.m_PurchaseConfirmWindow != null) {
					this.m_PurchaseConfirmWindow.SetTouchEnable(true);
				}
				yield break;
			}
			SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(this.MakePayment(data, time+1));
			yield break;
		}
		//購入結果開く
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(0, data);
		// The result popup receives the shop entry, its own obj_kind and, if Init got one, the
		// callback from ConnectAndOpen.
		PopupWindowManager.TempInitParam.Add(1, data.obj_kind);
		if (this.m_Callback != null) {
			PopupWindowManager.TempInitParam.Add(2, this.m_Callback);
		}

		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.PurchaseResult,
			PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
	}
	
	#region UI

	/// <summary>
	/// 閉じる
	/// </summary>
	public void OnClose() {
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
	}

	//特定商取引法
	public void OnTransaction() {
		string url = UrlMasterData.Data.tokushoho;
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.specifiedtrading));
		// Key 2 carries the bound URL for the WebView popup; OnFundSettlement does the same with
		// the settlement URL.
		PopupWindowManager.TempInitParam.Add(2, UrlHelper.DefaultBind(url));
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.WebView, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
	}

	//資金決済法
	public void OnFundSettlement() {
		string url = UrlMasterData.Data.settlement;
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.fundsettlement));
		PopupWindowManager.TempInitParam.Add(2, UrlHelper.DefaultBind(url));
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.WebView, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
	}

	#endregion
}
