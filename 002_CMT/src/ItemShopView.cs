/*
 * Drives the normal item shop panel for the three goods cached in _heart, _shovel and _pickel.
 * Prepare shows the VIP price and starts the VIP timer, then runs the three Update*Display
 * methods. Each of these picks the lowest-id normal-shop entry for its obj_id, shows its price,
 * amount and sale icon, caches the entry and sets its button. A click checks gems and opens a
 * confirm popup; the shovel and pickel confirm starts MakePayment, which retries, refreshes the
 * buttons and shows the result. Popup arguments travel through the static TempInitParam, which is
 * cleared before each fill.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ItemShopView : MonoBehaviour
{
	[SerializeField]
	private Text m_LifePurchaseValue;
	[SerializeField]
	private Text m_VipPurchaseValue;
	[SerializeField]
	private VipTimeViewer m_VipTimeViewer;

	[SerializeField]
	private Text _shovelNumber;
	[SerializeField]
	private Text _pickelNumber;

	[SerializeField]
	private ExclusionButton _heartButton;
	[SerializeField]
	private ExclusionButton _shovelButton;
	[SerializeField]
	private ExclusionButton _pickelButton;

	[SerializeField]
	private GameObject _heartGray;
	[SerializeField]
	private GameObject _shovelGray;
	[SerializeField]
	private GameObject _pickelGray;

	[SerializeField]
	private NumberViewer _heartValue;
	[SerializeField]
	private NumberViewer _shovelValue;
	[SerializeField]
	private NumberViewer _pickelValue;

	[SerializeField]
	private GameObject m_HeartSaleIcon;
	[SerializeField]
	private GameObject m_ShovelSaleIcon;
	[SerializeField]
	private GameObject m_PickelSaleIcon;

	/// <summary>
	/// Shop entries cached by the Update*Display methods. While an entry is null, its click handler
	/// does nothing, and it stays null until a display update finds a matching entry.
	/// </summary>
	ShopItemData _heart;
	ShopItemData _shovel;
	ShopItemData _pickel;

	/// <summary>
	/// The confirm popup opened by OnPurchase, kept so that MakePayment can make it touchable again
	/// after the last failed attempt.
	/// </summary>
	PopupWindowBase m_PurchaseConfirmWindow;

	public void Prepare()
	{
		if(m_VipPurchaseValue != null)
		{
			var data = VipShopInfo.Data;
			m_VipPurchaseValue.text = data.m_PurchaseValue.ToString();
		}

		if(m_VipTimeViewer != null)
		{
			m_VipTimeViewer.Play(null);
		}

		ShopData data1 = (ShopData)SingletonMonoBehaviour<GamePlayData>.GetInstance().GetApiData(ApiDataType.item_shop_data);
		if (data1 == null)
		{
			return;
		}


		List<ShopItemData> shopItemList = data1.FetchShopItems(ShopID.NormalShop);

		UpdateHeartDisplay();
		UpdateShovelDisplay();
		UpdatePickelDisplay();
	}

	public void Delete()
	{
		if(m_VipTimeViewer != null)
		{
			m_VipTimeViewer.Stop();
		}
	}

	public void UpdateHeartDisplay()
	{
		// Unlike the shovel and pickel updates, a missing heart button skips the whole update and
		// leaves _heart unset.
		if (_heartButton == null)
		{
			return;
		}
		// The button starts disabled and grayed. Every early return below leaves it that way; only
		// the call to UpdateHeartPurchaseButtonState at the end can enable it.
		_heartButton.SetTouchActive(false);
		if (_heartGray != null)
		{
			_heartGray.SetActive(true);
		}

		ShopData shopDataNow1 = (ShopData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.item_shop_data];
		if (shopDataNow1 == null)
		{
			return;
		}

		List<ShopItemData> shopItemList1 = shopDataNow1.FetchShopItems(ShopID.NormalShop);

		if (shopItemList1 == null)
		{
			return;
		}
		if (shopItemList1.Count <= 0)
		{
			return;
		}

		List<ShopItemData> heart_list = shopItemList1.FindAll(t => t.obj_id == 2);

		if (heart_list == null)
		{
			return;
		}
		if (heart_list.Count <= 0)
		{
			return;
		}

		//ライフは同じを返さないといけない

		var id = heart_list.Min(t=>t.id);
		// When several entries have obj_id 2, the one with the smallest id is used; for ids 7 and
		// 3, the tile shows entry 3.
		ShopItemData purchase_hart_info = heart_list.Find(t => t.id == id);

		if (_heartValue != null && purchase_hart_info != null)
		{
			_heartValue.SetValue(purchase_hart_info.purchase_value);
		}

		if(m_LifePurchaseValue != null)
		{
			m_LifePurchaseValue.text = string.Format("×{0}", purchase_hart_info.obj_value);
		}

		if (m_HeartSaleIcon != null)
		{
			m_HeartSaleIcon.SetActive(false);
		}
		// Only SALETYPE.Sale shows the sale icon; None and Extra leave it hidden after the reset
		// just above.
		switch ((AppDefine.SALETYPE)purchase_hart_info.sale_type)
		{
			case AppDefine.SALETYPE.None:
				break;
			case AppDefine.SALETYPE.Sale:
				if (m_HeartSaleIcon != null)
				{
					m_HeartSaleIcon.SetActive(true);
				}
				break;
			case AppDefine.SALETYPE.Extra:
				break;
		}

		_heart = purchase_hart_info;
		// Whether this button is enabled depends on the current life, not on the gem count; gems
		// are checked only when the tile is clicked.
		UpdateHeartPurchaseButtonState();
	}

	public void UpdateShovelDisplay()
	{
		if (_shovelButton != null)
		{
			_shovelButton.SetTouchActive(false);
		}
		if (_shovelGray != null)
		{
			_shovelGray.SetActive(true);
		}

		ShopData shopDataNow1 = (ShopData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.item_shop_data];
		if (shopDataNow1 == null)
		{
			return;
		}

		List<ShopItemData> shopItemList1 = shopDataNow1.FetchShopItems(ShopID.NormalShop);

		if (shopItemList1 == null)
		{
			return;
		}
		if (shopItemList1.Count <= 0)
		{
			return;
		}

		List<ShopItemData> shovel_list = shopItemList1.FindAll(t => t.obj_id == 10001);

		if (shovel_list == null)
		{
			return;
		}
		if (shovel_list.Count <= 0)
		{
			return;
		}

		var id = shovel_list.Min(t => t.id);
		ShopItemData purchase_shovel_info = shovel_list.Find(t => t.id == id);


		if (_shovelNumber != null)
		{
			_shovelNumber.text = string.Format("×{0}", purchase_shovel_info.obj_value);
		}

		if (_shovelValue != null)
		{
			_shovelValue.SetValue(purchase_shovel_info.purchase_value);
		}

		if (m_ShovelSaleIcon != null)
		{
			m_ShovelSaleIcon.SetActive(false);
		}
		switch ((AppDefine.SALETYPE)purchase_shovel_info.sale_type)
		{
			case AppDefine.SALETYPE.None:
				break;
			case AppDefine.SALETYPE.Sale:
				if (m_ShovelSaleIcon != null)
				{
					m_ShovelSaleIcon.SetActive(true);
				}
				break;
			case AppDefine.SALETYPE.Extra:
				break;
		}

		_shovel = purchase_shovel_info;

		if (_shovelButton != null)
		{
			// Unlike the heart, this button depends on how many of the item the user would hold
			// after buying, not on life.
			CheckOverNum(_shovelButton, _shovelGray, _shovel);
		}
	}

	public void UpdatePickelDisplay()
	{
		if (_pickelButton != null)
		{
			_pickelButton.SetTouchActive(false);
		}
		if (_pickelGray != null)
		{
			_pickelGray.SetActive(true);
		}

		ShopData shopDataNow1 = (ShopData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.item_shop_data];
		if (shopDataNow1 == null)
		{
			return;
		}

		List<ShopItemData> shopItemList1 = shopDataNow1.FetchShopItems(ShopID.NormalShop);

		if (shopItemList1 == null)
		{
			return;
		}
		if (shopItemList1.Count <= 0)
		{
			return;
		}

		List<ShopItemData> pickel_list = shopItemList1.FindAll(t => t.obj_id == 10002);

		if (pickel_list == null)
		{
			return;
		}
		if (pickel_list.Count <= 0)
		{
			return;
		}

		var id = pickel_list.Min(t => t.id);
		ShopItemData purchase_pickel_info = pickel_list.Find(t => t.id == id);

		if (_pickelValue != null && purchase_pickel_info != null)
		{
			_pickelValue.SetValue(purchase_pickel_info.purchase_value);
		}

		if (_pickelNumber != null)
		{
			_pickelNumber.text = string.Format("×{0}", purchase_pickel_info.obj_value);
		}

		if (m_PickelSaleIcon != null)
		{
			m_PickelSaleIcon.SetActive(false);
		}
		switch ((AppDefine.SALETYPE)purchase_pickel_info.sale_type)
		{
			case AppDefine.SALETYPE.None:
				break;
			case AppDefine.SALETYPE.Sale:
				if (m_PickelSaleIcon != null)
				{
					m_PickelSaleIcon.SetActive(true);
				}
				break;
			case AppDefine.SALETYPE.Extra:
				break;
		}

		_pickel = purchase_pickel_info;

		if (_pickelButton != null)
		{
			CheckOverNum(_pickelButton, _pickelGray, _pickel);
		}
	}

	/// <summary>
	/// ライフ購入ボタンの表示状態をライフ所持数に沿って更新します
	/// </summary>
	private void UpdateHeartPurchaseButtonState()
	{
		// 現在のライフが0の場合のみ購入可能
		bool is_lack_life = SingletonMonoBehaviour<LifeManager>.GetInstance().CurrentTotalLife <= 0;

		if (_heartButton != null)
		{
			_heartButton.SetTouchActive(is_lack_life);
		}
		if (_heartGray != null)
		{
			_heartGray.SetActive(!is_lack_life);
		}
	}

	private void UpdatePurchaseButtonState()
	{
		// Re-evaluates all three buttons from the cached entries without fetching shop data again.
		// It is called after a successful payment and when the life confirm popup closes.
		UpdateHeartPurchaseButtonState();

		if (_shovelButton != null)
		{
			CheckOverNum(_shovelButton, _shovelGray, _shovel);
		}
		if (_pickelButton != null)
		{
			CheckOverNum(_pickelButton, _pickelGray, _pickel);
		}
	}

	public void OnClickHeart()
	{
		if (_heart == null)
		{
			return;
		}
		OnPurchaseHeart();
	}

	public void OnClickShovel()
	{
		if (_shovel == null)
		{
			return;
		}
		OnPurchase(_shovel);
	}

	public void OnClickPickel()
	{
		if (_pickel == null)
		{
			return;
		}
		OnPurchase(_pickel);
	}

	private void OnPurchaseHeart()
	{
		// 確認ポップアップに渡す情報を作成
		// ライフ購入用
		// 3:ライフ購入確認ポップアップを閉じた際のアクション
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(2, LifePurchaseInfo.NormalInfo);
		PopupWindowManager.TempInitParam.Add(3, new System.Action(() => { UpdatePurchaseButtonState(); }));

		// The popup arguments were added before this check. On the lack-of-gems path they are
		// cleared again, so the LackGem popup receives an empty set.
		if (IsGemPayableForHeart() == false)
		{
			// 購入に必要なジェムが所持数を超えているのでジェム不足を表示して終了
			PopupWindowManager.TempInitParam.Clear();
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.LackGem, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
			return;
		}else{
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.LifePurchaseConfirm, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
		}
	}

	private void OnPurchase(ShopItemData info)
	{
		//ジェムが不足しているので購入出来ません。
		UserInfo userInfo = (UserInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info];
		// For example, 100 gems against a price of 120 gives -20 and shows the LackGem popup;
		// equal values pass.
		if ((userInfo.totalGem - info.purchase_value) < 0)
		{
			PopupWindowManager.TempInitParam.Clear();
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.LackGem, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
			return;
		}

		var onClose = new System.Action<object>(OnPurchaseConfirm);
		PopupWindowManager.TempInitParam.Clear();
		// The confirm popup receives the shop entry under key 0, the object kind under key 1 and
		// the close action under key 2. OnPurchaseConfirm expects the entry back as its argument.
		PopupWindowManager.TempInitParam.Add(0, info);
		PopupWindowManager.TempInitParam.Add(1, ObjKind.Item);
		PopupWindowManager.TempInitParam.Add(2, onClose);
		m_PurchaseConfirmWindow = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(
			PopupWindowManager.PopupKind.PurchaseConfirm,
			PopupWindowManager.TempInitParam,
			PopupWindowManager.WindowBackType.Default);
	}

	private void OnPurchaseConfirm(object data)
	{
		// The popup must hand back a ShopItemData; any other object makes this cast throw.
		var info = (ShopItemData)data;

		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(MakePayment(info, 0));
	}

	/// <summary>
	/// Sends one payment request for data, waits for it to finish and acts on the outcome. time
	/// counts the attempts made so far, starting from 0 when called from OnPurchaseConfirm.
	/// </summary>
	System.Collections.IEnumerator MakePayment(ShopItemData data, int time)
    {
		var connection = new Connections();
		int packetNumber = connection.PaymentItem(
			data.id,
			1,
			false,
			0);	// shopId 0: payment_item だけを送る (別版の DungeonMode.None の値)
		// Polls every ApiDataManager.CONNECTION_WAIT seconds until the API manager is idle, then
		// waits one more frame end before reading the packet result.
		while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy) { yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT); }
		yield return new WaitForEndOfFrame();
		connection = null;

		// A canceled request ends silently, with no retry, no result popup and no button refresh.
		if (HTTP.PacketCanceled(packetNumber))
		{
			yield break;
		}

		if (HTTP.PacketSuccession(packetNumber) == false)
		{
			// Retries run this coroutine again with time 1 and then 2, so a request is tried at
			// most three times. After the third failure, only the confirm popup is made touchable
			// again.
			if (time >= 2)
			{
				if (m_PurchaseConfirmWindow != null)
				{
					m_PurchaseConfirmWindow.SetTouchEnable(true);
				}
				yield break;
			}

			SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(MakePayment(data, ++time));
			yield break;
		}

		// On success the buttons are re-evaluated before the result popup opens. The popup
		// receives the entry under key 0 and its obj_kind under key 1.
		UpdatePurchaseButtonState();
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(0, data);
		PopupWindowManager.TempInitParam.Add(1, data.obj_kind);

		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(
			PopupWindowManager.PopupKind.PurchaseResult,
			PopupWindowManager.TempInitParam,
			PopupWindowManager.WindowBackType.Default);

		yield break;
	}

	/// <summary>
	/// ライフ購入に必要なジェムを所持してるかを判定します
	/// </summary>
	/// <returns>true:所持している false:所持してない</returns>
	private bool IsGemPayableForHeart() {
		var shop = (ShopData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.item_shop_data];
		var user = (UserInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info];
		var shop_item_list = shop.FetchShopItems(ShopID.NormalShop);
		
		// 通常ショップの商品リストにライフが見つからない場合はfalse
		if (shop_item_list == null) {
			return false;
		}
		if (shop_item_list.Count == 0) {
			return false;
		}
		// Find returns the first matching entry in list order, which need not be the lowest-id
		// entry that UpdateHeartDisplay shows. The entry must also have obj_kind PLAY.
		ShopItemData heart_item = shop_item_list.Find(x => x.obj_kind == (int)AppDefine.ItemCategory.PLAY && x.obj_id == 2);
		if (heart_item == null) {
			return false;
		}

		// "ライフの価格(売上げ)" と "現在の所持ジェム" の差分で支払い出来る場合はtrue, 出来ない場合はfalse
		return (user.totalGem - heart_item.purchase_value) >= 0;
	}

	public void CheckOverNum(ExclusionButton button, GameObject gray, ShopItemData info)
	{
		// Buying is allowed only while the current holding of the entry's obj_id plus the entry's
		// obj_value stays at 9 or less. With a pack of 3, holding 6 gives 9 and is allowed, while
		// holding 7 gives 10 and is blocked.
		int userItemNum = SingletonMonoBehaviour<GamePlayData>.GetInstance().GetUserItemNum(info.obj_id);

		//10個以上持つと、ストレージ内の上位アイテムが消えてしまうので、そういうことがないように、ボタン押せないようにする

		bool enable = info.obj_value + userItemNum <= 9;

		// The button and the gray overlay are checked separately, so either may be null. The
		// overlay is shown exactly when the button is disabled.
		if (button != null)
		{
			button.SetTouchActive(enable);
		}
		if (gray != null)
		{
			gray.SetActive(!enable);
		}
	}
}
