/*
 * Confirms buying life with gems. Open runs CheckShopUpdate as a coroutine, which refreshes the
 * shop list when the schedule asks for it and then calls SetPurchaseInfo to fill the message and
 * the gem and life before/after values from the normal shop's heart item. OnYes either pushes the
 * LackGem popup when gems are short or starts MakePayment, which sends the payment and, on
 * success, opens the PurchaseResult window. m_IsConnecting is shared by these steps, so Yes and No
 * are ignored while a check or payment runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class LifePurchaseConfirmWindow : PopupWindowBase
{
	/// <summary>
	/// 初期化パラメーター
	/// </summary>
	public new class InitParameter : BaseParameter
	{
		/// <summary>購入するアイテム情報 </summary>
		public const int PurchaseInfo = 2;
		
		/// <summary>ポップアップが閉じる時のコールバック </summary>
		public const int OnCloseCallback = 3;
		
		/// <summary> Yesを押された時のコールバック </summary>
		public const int OnYesCallback = 4;
	}

	const int INFINITY_SECONDS = 3600;

	/// <summary> ジェム（ビフォー） </summary>
	[SerializeField] Text m_GemBefore = null;
	/// <summary> ジェム（アフター） </summary>
	[SerializeField] Text m_GemAfter = null;
	/// <summary>ジェム不足 </summary>
	[SerializeField] Text m_GemLack = null;
	/// <summary> ライフ（ビフォー） </summary>
	[SerializeField] Text m_HeartBefore = null;
	/// <summary> ライフ（アフター） </summary>
	[SerializeField] Text m_HeartAfter = null;
	/// <summary> セール表示用 </summary>
	[SerializeField] GameObject m_Sale = null;
	/// <summary> YesButton制御用 </summary>
	[SerializeField] public PopupButton m_YesButton = null;
	
	/// <summary> 購入情報 </summary>
	ShopItemData m_ShopItemHeart = null;

	/// <summary>ポップアップが閉じる時のコールバック </summary>
	System.Action _onCloseCallback = null;
	
	/// <summary> Yesを押された時のコールバック </summary>
	System.Action _OnYesCallback = null;
	
	bool m_IsConnecting = false;

	public override void Init(Dictionary<int, object> initData)
	{
		base.Init(initData);
		// Both callbacks are optional; a value that is not a System.Action is stored as null
		// through the as cast.
		if (initData.ContainsKey((int)InitParameter.OnCloseCallback))
		{
			_onCloseCallback = initData[(int)InitParameter.OnCloseCallback] as System.Action;
		}
		if (initData.ContainsKey((int)InitParameter.OnYesCallback))
		{
			_OnYesCallback = initData[(int)InitParameter.OnYesCallback] as System.Action;
		}
	}

	protected override void OnCloseAnimationEnd()
	{
		base.OnCloseAnimationEnd();
		if (_onCloseCallback != null)
		{
			_onCloseCallback();
		}
	}

	/// <summary>
	/// ウィンドウが開かれる時の処理
	/// </summary>
	/// <param name="isFast">アニメーションをスキップするか</param>
	public override void Open(bool isFast)
	{
		base.Open(isFast);
		// Registered on AppSystemManager instead of being started on this window; SetPurchaseInfo
		// runs only once the shop check has finished.
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(CheckShopUpdate(SetPurchaseInfo));
	}

	/// <summary>
	/// 購入情報を表示に反映する
	/// </summary>
	void SetPurchaseInfo()
	{
		// Yes is made untouchable first and re-enabled only at the very end, so any early return
		// below (no shop data, no list, an empty list, no heart item) leaves it disabled.
		if (m_YesButton != null)
		{
			m_YesButton.SetTouchActive(false);
		}
		
		ShopData data = (ShopData)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.item_shop_data];
		UserInfo user = (UserInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info];

		if (data == null)
		{
			return;
		}

		List<ShopItemData> lstShopItems = data.FetchShopItems(ShopID.NormalShop);
		if( lstShopItems == null )
		{
			return;
		}

		if( lstShopItems.Count == 0 )
		{
			return;
		}
		// Takes the first normal-shop item whose kind is Heart and whose id is
		// HeartDegreeDownHalfHour; its obj_value is the life gained and purchase_value the gem
		// price.
		m_ShopItemHeart = lstShopItems.Find(x => x.obj_kind == (int)ObjKind.Heart && x.obj_id == (int)ObjHeart.HeartDegreeDownHalfHour);
		if (m_ShopItemHeart == null)
		{
			return;
		}

		string message = string.Empty;
		// For sale_type 1 the price is wrapped in red rich-text color tags, and a non-empty
		// sale_text is added on a new line, also in red.
		if (m_ShopItemHeart.sale_type == 1)
		{
			string price = string.Format("<color=#f00>{0}</color>", m_ShopItemHeart.purchase_value);
			message = string.Format(SystemTextManager.GetText(SystemTextManager.Keywords.msg_life_purchase_confirm), m_ShopItemHeart.obj_value, price);
			if (!string.IsNullOrEmpty(m_ShopItemHeart.sale_text))
			{
				message += string.Format("\n<color=#f00>{0}</color>", m_ShopItemHeart.sale_text);
			}
		}
		else
		{
			string price = m_ShopItemHeart.purchase_value.ToString();
			message = string.Format(SystemTextManager.GetText(SystemTextManager.Keywords.msg_life_purchase_confirm), m_ShopItemHeart.obj_value, price);
		}
		SetBodyText(message);

		m_GemBefore.text = user.totalGem.ToString();
		// Example: 50 gems and a price of 80 give 50 - 80 = -30, so the lack text is shown and the
		// parent of m_GemAfter is hidden; 100 gems would show 20 as the after value.
		if (user.totalGem - m_ShopItemHeart.purchase_value < 0)
		{
			m_GemLack.gameObject.SetActive(true);
			m_GemAfter.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			m_GemLack.gameObject.SetActive(false);
			m_GemAfter.transform.parent.gameObject.SetActive(true);
			m_GemAfter.text = (user.totalGem - m_ShopItemHeart.purchase_value).ToString();
		}

		int life = SingletonMonoBehaviour<LifeManager>.GetInstance().CurrentTotalLife;
		if (m_HeartBefore != null)
		{
			m_HeartBefore.text = life.ToString();
		}
		if (m_HeartAfter != null)
		{
			m_HeartAfter.text = (life + m_ShopItemHeart.obj_value).ToString();
		}

		if( m_Sale != null )
		{
			m_Sale.SetActive(false);
		}
		
		// m_Sale was hidden just above, so only the Sale type turns it back on; None, Extra and
		// any other value leave it hidden.
		switch( (AppDefine.SALETYPE)m_ShopItemHeart.sale_type )
		{
		case AppDefine.SALETYPE.None:
			break;
		case AppDefine.SALETYPE.Sale:
			if( m_Sale != null )
			{
				m_Sale.SetActive(true);
			}
			break;
		case AppDefine.SALETYPE.Extra:
			break;
		default:
			break;
		}

		if (m_YesButton != null)
		{
			m_YesButton.SetTouchActive(true);
		}
	}

	public void OnYes()
	{
		if (m_ShopItemHeart == null)
		{
			return;
		}
		
		// Blocks double taps and taps made while CheckShopUpdate is still running, since both set
		// this flag.
		if (m_IsConnecting)
		{
			return;
		}
		
		m_IsConnecting = true;
		UserInfo user = (UserInfo)SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.user_info];
		// Gems are checked again against the current user info; when they are short the LackGem
		// popup is pushed and the flag is released, because no request was sent.
		if (user.totalGem - m_ShopItemHeart.purchase_value < 0)
		{
			PopupWindowManager.TempInitParam.Clear();
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.LackGem, PopupWindowManager.TempInitParam);
			m_IsConnecting = false;
			return;
		}
		SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(MakePayment(m_ShopItemHeart, 0));
	}

	/// <summary>
	/// 取引開始
	/// </summary>
	/// <param name="data">購入アイテム</param>
	/// <param name="time">通信失敗時の待機時間</param>
	IEnumerator MakePayment(ShopItemData data, int time)
	{
		Connections connection = new Connections();
		// The coroutine polls IsBusy every CONNECTION_WAIT seconds and reads this packet's result
		// only once ApiDataManager is idle.
		int packetNumber = connection.PaymentItem(data.id, 1, false, 0);

		while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
		{
			yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
		}
		yield return new WaitForEndOfFrame();

		//再リクエスト(失敗ならエラー表示後ここから再開)
		connection = null;
		if (!HTTP.PacketSuccession(packetNumber))
		{
			// On failure the flag is released so Yes can be pressed again; no new request is made
			// here.
			m_IsConnecting = false;
			yield break;
		}
		
		PopupWindowManager.TempInitParam.Clear();
		// Keys 0, 1 and 2 hold the item, its obj_kind and the Yes callback, which
		// PurchaseResultWindow.Init reads under the same keys.
		PopupWindowManager.TempInitParam.Add(0, data);
		PopupWindowManager.TempInitParam.Add(1, data.obj_kind);
		PopupWindowManager.TempInitParam.Add(2, _OnYesCallback);
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog(PopupWindowManager.PopupKind.PurchaseResult, PopupWindowManager.TempInitParam);
		//成功
		m_IsConnecting = false;
	}

	public void OnNo()
	{
		if (m_IsConnecting)
		{
			return;
		}
		
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
	}

	/// <summary>
	/// ショップデータを更新する
	/// </summary>
	IEnumerator CheckShopUpdate(System.Action callback)
	{
		// Set before any request so OnYes and OnNo stay blocked until the callback has run.
		m_IsConnecting = true;
		WaitForEndOfFrame wait = new WaitForEndOfFrame();

		if(ApiUpdateScheduleMasterData.IsNeedUpdateApi(AppDefine.ApiDefine.payment_list_item))
		{
			Connections connection = new Connections();
			int packetNumber = connection.FetchShopItems(0, null);
			while (SingletonMonoBehaviour<ApiDataManager>.GetInstance().IsBusy)
			{
				yield return new WaitForSeconds(ApiDataManager.CONNECTION_WAIT);
			}
			yield return wait;

			//再リクエスト(失敗ならエラー表示後ここから再開)
			connection = null;
			if (!HTTP.PacketSuccession(packetNumber))
			{
				// On failure the whole check starts again as a new coroutine and this one ends, so
				// m_IsConnecting stays true until a later run succeeds.
				SingletonDontDestroyMonoBehaviour<AppSystemManager>.GetInstance().RegisterCoroutine(CheckShopUpdate(callback));
				yield break;
			}
			ApiUpdateScheduleMasterData.SetUpdateStateUntilCurrentTime(AppDefine.ApiDefine.payment_list_item, true);
		}
		yield return wait;
		m_IsConnecting = false;
		if (callback != null)
		{
			callback();
		}
	}
}
