/*
 * Shows the gem shop popup and runs a gem purchase from product selection to the result popup.
 * ConnectAndOpen first sends an empty request and, if it succeeds, opens either a maintenance
 * popup or this window. Init then fills the endless list from cached gem_shop_data once the
 * purchase manager is neither initializing nor busy. Choosing a product opens a confirm window
 * whose callback, OnPurchaseConfirm, checks purchase maintenance again before payment starts, and
 * OnEndPayment shows a result or error popup. Every popup gets its arguments through the shared
 * PopupWindowManager.TempInitParam dictionary, so each caller clears and refills it right before
 * opening a window.
 */
using System.Collections.Generic;
using UnityEngine;

public class GemPurchaseWindow : PopupWindowBase
{
	public class InitParameter : BaseParameter
	{
		/// <summary>
		/// Key 2 is where ConnectAndOpen passes the close-on-purchase flag and where Init reads it;
		/// the maintenance popup gets its detail text under the same key.
		/// </summary>
		public const int CloseOnPurchase = 2;
	}

	/// <summary>
	/// Set by OnPurchase; touch on it is re-enabled when the pre-payment request or the payment
	/// fails, so the user can try again.
	/// </summary>
	private PopupWindowBase _purchaseConfirmWindow;
	[SerializeField]
	private GemSelectEndlessList m_GemSelectEndlessList;
	[SerializeField]
	private GameObject m_NodePrefab;
	[SerializeField]
	private GameObject m_GoogleAccountText;
	[SerializeField]
	private NumberViewer m_GemTotalNum;
	/// <summary>
	/// When true, a successful purchase gives the result popup a callback that pops two windows.
	/// </summary>
	private bool m_CloseOnPurchase;

	/// <summary>
	/// isPush chooses PushWindow over OpenWindowWithoutClearLog for whichever popup opens; if the
	/// empty request reports an error, nothing opens.
	/// </summary>
	public static void ConnectAndOpen(bool isPush, bool closeOnPurchase = false)
	{
		Connections connections = new Connections();
		connections.RequestEmpty(delegate(bool obj, bool isError)
		{
			if (!isError)
			{
				if (SingletonDontDestroyMonoBehaviour<HTTP>.GetInstance().PurchaseMaintenanceMode)
				{
					string purchaseMaintenanceDetail = SingletonDontDestroyMonoBehaviour<HTTP>.GetInstance().PurchaseMaintenanceDetail;
					PopupWindowManager.TempInitParam.Clear();
					PopupWindowManager.TempInitParam.Add(2, purchaseMaintenanceDetail);
					if (isPush)
					{
						SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.Maintenance, PopupWindowManager.TempInitParam);
					}
					else
					{
						SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.Maintenance, PopupWindowManager.TempInitParam);
					}
				}
				else
				{
					PopupWindowManager.TempInitParam.Clear();
					PopupWindowManager.TempInitParam.Add(2, closeOnPurchase);
					if (isPush)
					{
						SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.GemPurchase, PopupWindowManager.TempInitParam);
					}
					else
					{
						SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.GemPurchase, PopupWindowManager.TempInitParam);
					}
				}
			}
		});
	}

	public override void Init(Dictionary<int, object> initData)
	{
		base.Init(initData);
		// If key 2 is absent, m_CloseOnPurchase keeps its current value, which is false on a fresh
		// component.
		if (initData.ContainsKey(2))
		{
			m_CloseOnPurchase = (bool)initData[2];
		}
		if (m_GemSelectEndlessList != null)
		{
			m_GemSelectEndlessList.Init(null);
		}
		StartCoroutine(UpdateProductInfo());
	}

	private System.Collections.IEnumerator UpdateProductInfo()
	{
		PurchaseManager pm = PurchaseManager.instance;
		// The account text is shown only while PurchaseManager is not initialized.
		if (pm.IsInit)
		{
			m_GoogleAccountText.gameObject.SetActive(false);
		}
		else
		{
			m_GoogleAccountText.gameObject.SetActive(true);
		}
		FMPurchaseManager fpm = SingletonMonoBehaviour<FMPurchaseManager>.GetInstance();
		// Unreflected items are consumed first, then the loop waits one frame at a time until
		// FMPurchaseManager is neither initializing nor busy, so the list is built after that work
		// ends.
		fpm.ConsumeUnReflectItem();
		while (fpm.Initializing || fpm.IsBusy)
		{
			yield return null;
		}
		// The list is filled only if gem_shop_data is already cached, since this coroutine
		// requests nothing; each row's purchase action is wired to OnPurchase.
		if (SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.gem_shop_data) && m_GemSelectEndlessList != null)
		{
			m_GemSelectEndlessList.ClearAndAddDatas((List<ShopGemData>)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.gem_shop_data], OnPurchase);
		}
	}

	/// <summary>
	/// Requests gem shop data and polls until ApiDataManager is idle; it stops if the packet was
	/// canceled and otherwise, on failure, starts itself again until the packet succeeds or is
	/// canceled.
	/// </summary>
	private System.Collections.IEnumerator FetchShopGems()
	{
		Connections connection = new Connections();
		int packetNumber = connection.FetchGemsShop();
		while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
		{
			yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
		}
		yield return new WaitForEndOfFrame();
		connection = null;
		if (HTTP.PacketCanceled(packetNumber))
		{
			yield break;
		}
		if (!HTTP.PacketSuccession(packetNumber))
		{
			yield return StartCoroutine(FetchShopGems());
		}
	}

	/// <summary>
	/// Row limits and the total gem count from cached user_info are refreshed on every open, before
	/// the base open runs.
	/// </summary>
	public override void Open(bool isFast = false)
	{
		if (m_GemSelectEndlessList != null)
		{
			m_GemSelectEndlessList.CheckOverNumAndPaymentLimit();
		}
		if (m_GemTotalNum != null && SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData.ContainsKey(ApiDataType.user_info))
		{
			m_GemTotalNum.SetValue(((UserInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info]).totalGem);
		}
		base.Open(isFast);
	}

	/// <summary>
	/// The confirm window gets the product at key 0, ObjKind.Gem at key 1 and OnPurchaseConfirm at
	/// key 2; OnPurchaseConfirm casts its argument back to ShopGemData.
	/// </summary>
	public void OnPurchase(ShopGemData info, bool isOpenPush)
	{
		System.Action<object> action = OnPurchaseConfirm;
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(0, info);
		PopupWindowManager.TempInitParam.Add(1, ObjKind.Gem);
		PopupWindowManager.TempInitParam.Add(2, action);
		if (isOpenPush)
		{
			_purchaseConfirmWindow = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.PurchaseConfirm, PopupWindowManager.TempInitParam);
		}
		else
		{
			_purchaseConfirmWindow = SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.PurchaseConfirm, PopupWindowManager.TempInitParam);
		}
	}

	public void OnClose()
	{
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
	}

	public void OnTransaction()
	{
		// Opens a web view titled with the specifiedtrading text at the tokushoho address bound
		// through UrlHelper.DefaultBind.
		string tokushoho = UrlMasterData.Data.tokushoho;
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.specifiedtrading));
		PopupWindowManager.TempInitParam.Add(2, UrlHelper.DefaultBind(tokushoho));
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.WebView, PopupWindowManager.TempInitParam);
	}

	public void OnFundSettlement()
	{
		// Same as OnTransaction, but with the fundsettlement title and the settlement address.
		string settlement = UrlMasterData.Data.settlement;
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.fundsettlement));
		PopupWindowManager.TempInitParam.Add(2, UrlHelper.DefaultBind(settlement));
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.WebView, PopupWindowManager.TempInitParam);
	}

	private void OnPurchaseConfirm(object data)
	{
		ShopGemData info = (ShopGemData)data;
		Connections connections = new Connections();
		// Payment starts only after this empty request succeeds and purchase maintenance is off;
		// the payment coroutine runs on AppSystemManager, not on this window, with 0 as its second
		// argument.
		connections.RequestEmpty(delegate(bool obj, bool isError)
		{
			if (isError)
			{
				_purchaseConfirmWindow.SetTouchEnable(true);
			}
			else if (SingletonDontDestroyMonoBehaviour<HTTP>.GetInstance().PurchaseMaintenanceMode)
			{
				string purchaseMaintenanceDetail = SingletonDontDestroyMonoBehaviour<HTTP>.GetInstance().PurchaseMaintenanceDetail;
				PopupWindowManager.TempInitParam.Clear();
				PopupWindowManager.TempInitParam.Add(2, purchaseMaintenanceDetail);
				SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindow(PopupWindowManager.PopupKind.Maintenance, PopupWindowManager.TempInitParam);
			}
			else
			{
				SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(GemPurchaseForMaster.MakePayment(info, 0, OnEndPayment));
			}
		});
	}

	/// <summary>
	/// On success the result popup gets the product and ObjKind.Gem, and also a pop-two-windows
	/// callback at key 2 when m_CloseOnPurchase is set. On failure the confirm window regains touch
	/// and an Ok popup opens on a new layer.
	/// </summary>
	private void OnEndPayment(ShopGemData data, bool isSuceeded, string errorCode, int purchaseResultErrorCode)
	{
		if (isSuceeded)
		{
			PopupWindowManager.TempInitParam.Clear();
			PopupWindowManager.TempInitParam.Add(0, data);
			PopupWindowManager.TempInitParam.Add(1, ObjKind.Gem);
			if (m_CloseOnPurchase)
			{
				PopupWindowManager.TempInitParam.Add(2, (System.Action)delegate
				{
					SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(2);
				});
			}
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.PurchaseResult, PopupWindowManager.TempInitParam);
		}
		else
		{
			_purchaseConfirmWindow.SetTouchEnable(true);
			string text = SystemTextManager.GetText(SystemTextManager.Keywords.http_error);
			string value = string.Empty;
			// State 7 gets its own message, state -1005 gets a cancel title and message, and any
			// other state shows errorCode and the state in the text.
			if (purchaseResultErrorCode == 7)
			{
				value = "購入情報が正常に処理されておりません。\nストアにお問い合わせをお願い致します。";
			}
			else if (purchaseResultErrorCode == -1005)
			{
				text = "購入キャンセル";
				value = "購入をキャンセルしました。";
			}
			else
			{
				value = $"予期せぬエラーが発生しました。\n\ncode:{errorCode}\n\nstate:{purchaseResultErrorCode}";
			}
			PopupWindowManager.TempInitParam.Clear();
			PopupWindowManager.TempInitParam.Add(0, text);
			PopupWindowManager.TempInitParam.Add(1, value);
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWithNewLayer(PopupWindowManager.PopupKind.Ok, PopupWindowManager.TempInitParam);
		}
	}

	/// <summary>
	/// Opens the maintenance popup from the already-cached detail text without a new request,
	/// always by pushing.
	/// </summary>
	public static void PayingMaintenancePopup()
	{
		string purchaseMaintenanceDetail = SingletonDontDestroyMonoBehaviour<HTTP>.GetInstance().PurchaseMaintenanceDetail;
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(2, purchaseMaintenanceDetail);
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.Maintenance, PopupWindowManager.TempInitParam);
	}
}
