/*
 * Builds a point-exchange shop list by cloning one row per shop item under the parent that
 * InsentiveList provides. It also runs the exchange flow for a tapped row. The row's exchange
 * callback opens a confirm popup, and confirming starts a payment coroutine that posts the
 * exchange and retries on failure. After a successful post, every row is reloaded from the shop
 * data and the event's current points. A flag is set for the whole payment and cleared on cancel,
 * on failure or when the completion popup is closed, and while it is set, taps on rows do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ExchangeList : InsentiveList
{
	/// <summary>
	/// Rows in creation order. UpdateListItem pairs them by index with the freshly fetched shop
	/// items, so both lists must keep the same order.
	/// </summary>
	List<PointExchangeItem> createdItemList;
	private int _EventId;
    private Text _CurrentPoint;
	/// <summary>
	/// True from the start of a payment until it is canceled, fails, or its completion popup is
	/// closed.
	/// </summary>
	private bool _blockConnection;
	/// <summary>
	/// The item tapped last. OnExchangeConfirm reads it here because the confirm action is passed
	/// to the popup as a parameterless Action.
	/// </summary>
	ShopItemData _confirmedItem;

	private int CurrentPoint()
	{
		EventPointInfo point = SingletonBase<EventInfoManager>.GetInstance().GetEventPoint(_EventId);
		// An event with no point record reads as zero points.
		if (point == null)
		{
			return 0; 
		}
		return point.event_point;
	}

	public void Prepare(int eventId, IList data, Text cp)
	{
		// A null or empty list returns before the object is activated or the event id is stored,
		// so the list stays as it was.
		if (data == null)
		{
			return;
		}

		int count = data.Count;
		if (count <= 0)
		{
			return;
		}
	
		gameObject.SetActive(true);
		_EventId = eventId;
        _CurrentPoint = cp;

		// The data must be a List<ShopItemData>; any other IList type throws here.
		List<ShopItemData> miscShopItem = (List < ShopItemData > )data;
		createdItemList = new List<PointExchangeItem>();
		// Points are read once, so every row starts from the same balance. The last Setup argument
		// is false here and true on refresh in UpdateListItem.
		int currentPoint = CurrentPoint();
		
		for (int i = 0; i < count; i++)
		{
			GameObject obj = UnityEngine.Object.Instantiate(_ClonePrefab) as GameObject;
			obj.transform.SetParent(_Parent);
			obj.transform.localScale = Vector3.one;
			obj.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
			obj.SetActive(true);
			PointExchangeItem item = obj.GetComponent<PointExchangeItem>();
			item.Setup(miscShopItem[i], currentPoint, false);
			item.OnExchange = OnExchange;
			createdItemList.Add(item);
		}
	}

	private void UpdateListItem()
	{	
		int currentPoint = CurrentPoint();
        if (_CurrentPoint != null)
        {
            _CurrentPoint.text = string.Format("{0}", currentPoint);
        }
		ShopData shopData = (ShopData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.item_shop_data];
		if(shopData == null)
		{
			return;
		}
		List<ShopItemData> shopItemDatas = shopData.FetchEventShopItems(_EventId);
		if (shopItemDatas == null)
		{
			return;
		}
		// Matching is by position, so if the server returns a different number of items, the rows
		// are left untouched.
		if (shopItemDatas.Count != createdItemList.Count)
		{
			Debug.LogError("Unmatch Data Count:@Exchange Point Item");
			return;
		}
		for (int i = 0; i < createdItemList.Count; i++)
		{
			createdItemList[i].Setup(shopItemDatas[i], currentPoint, true);
		}
	}

	public void OnExchange(ShopItemData data)
	{
		// A payment is already running, and ignoring the tap keeps a second exchange from being
		// posted at the same time.
		if(_blockConnection)
		{
			return;
		}
		_confirmedItem = data;
		Action act = OnExchangeConfirm;
		// The popup reads its arguments from this shared dictionary: key 998 carries the event id,
		// 999 the item, and 1000 the action to run on confirm.
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(998, _EventId);
		PopupWindowManager.TempInitParam.Add(999, data);
		PopupWindowManager.TempInitParam.Add(1000, act);
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWithNewLayer(
			PopupWindowManager.PopupKind.PointItemExchangeConfirmWindow,
			PopupWindowManager.TempInitParam,
			PopupWindowManager.WindowBackType.Default);
	}
	private void OnExchangeConfirm()
	{
		if(_confirmedItem == null)
		{
			return;
		}
		// Starts as attempt 0; MakePayment counts retries in its second argument.
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(MakePayment(_confirmedItem, 0));
	}

	private IEnumerator MakePayment(ShopItemData data, int time)
	{
		_blockConnection = true;
		Connections connection = new Connections();
		int packetNumber = connection.PaymentPointItem(data, _EventId);
		// Waits in CONNECTION_WAIT steps until the API manager is idle, then one more frame,
		// before checking the packet's result.
		while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
		{
			yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
		}
		yield return new WaitForEndOfFrame();
		connection = null;
		if (HTTP.PacketCanceled(packetNumber))
		{
			_blockConnection = false;
			yield break;
		}

		// A failed attempt re-registers itself with time raised by one: time 0 fails and becomes
		// 1, 1 fails and becomes 2, and 2 fails and stops. At most three posts are made, and the
		// last failure ends with no popup.
		if (HTTP.PacketSuccession(packetNumber) == false)
		{
			_blockConnection = false;
			if (time >= 2)
			{
				yield break;
			}
			SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(MakePayment(data, ++time));
			yield break;
		}

        // Rows are refreshed before the completion popup opens, so the new balance and item states
        // are already in place behind it.
        UpdateListItem();

        // _blockConnection stays set until the player closes this popup, which also pops one
        // window.
        System.Action cb = delegate () {
            _blockConnection = false;
            SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
		};
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(0, "確認");
		PopupWindowManager.TempInitParam.Add(1, "交換完了しました");
		PopupWindowManager.TempInitParam.Add(2, cb);
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWithNewLayer(PopupWindowManager.PopupKind.Ok, PopupWindowManager.TempInitParam, PopupWindowManager.WindowBackType.Default);
	}
}
