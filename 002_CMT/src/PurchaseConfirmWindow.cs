/*
 * Asks the player to confirm buying gems or a shop item. Init stores the data under key 0 and its
 * kind under key 1, plus optional confirm (2) and deny (3) callbacks, and shows the Shikin object
 * for gems or the Tokushou object otherwise. Open fills the texts and value nodes before the base
 * open. OnConfirm passes the stored data to the confirm callback, and touch stays off until the
 * close animation ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 購入確認のポップアップウィンドウ
/// </summary>
public class PurchaseConfirmWindow : PopupWindowBase
{
	//------------------------------------------.
	// データ
	//------------------------------------------.
	/// <summary> 選択した購入情報 </summary>
	private ShopGemData m_PurchaseGemInfo;
	/// <summary> 選択した購入情報 </summary>
	private ShopItemData m_PurchaseItemInfo;
	/// <summary> 選択した購入情報の種類 </summary>
	private ObjKind m_PurchaseKind = ObjKind.NONE;
	/// <summary> 購入承認時のコールバック </summary>
	private System.Action<object> m_OnPurchaseConfirm;
	/// <summary> 購入拒否時のコールバック </summary>
	private System.Action m_OnPurchaseDeny;

	//------------------------------------------.
	// インスペクタ設定パラメータ
	//------------------------------------------.
	/// <summary> タイトル </summary>
	[SerializeField] private Text m_Title = null;
	/// <summary> 購入確認ラベル </summary>
	[SerializeField] private Text m_PurchaseLabel = null;
	/// <summary> アイコン等の情報 </summary>
	[SerializeField] private ValueChangeNodeByPurchase m_UpNode = null;
	[SerializeField] private ValueChangeNodeByPurchase m_DownNode = null;

	[SerializeField] private GameObject m_Tokushou = null;

	[SerializeField] private GameObject m_Shikin = null;
	bool isShikin = false;

	const string PURCHASE = "購入";
	const string RECOVER = "回復";

	//------------------------------------------.
	// メソッド
	//------------------------------------------.
	/// <summary>
	/// パラメータの初期化
	/// </summary>
	/// <param name="initData"></param>
	public override void Init( Dictionary<int, object> initData )
	{
		base.Init( null );
		
		if( initData == null )
		{
			return;
		}
		
		// Keys 0 and 1 are read without ContainsKey, so both must be present whenever initData is
		// given.
		m_PurchaseKind = (ObjKind)initData[1];
		if(m_PurchaseKind == ObjKind.Gem){
			m_PurchaseGemInfo = (ShopGemData)initData[0];
			isShikin = true;
			if(m_Shikin != null){
				m_Shikin.SetActive(true);
			}
			if(m_Tokushou != null){
				m_Tokushou.SetActive(false);
			}
		}else{
			m_PurchaseItemInfo = (ShopItemData)initData[0];
			isShikin = false;
			if(m_Tokushou != null){
				m_Tokushou.SetActive(true);
			}
			if(m_Shikin != null){
				m_Shikin.SetActive(false);
			}
		}
		
		if( initData.ContainsKey(2) )
			m_OnPurchaseConfirm = (System.Action<object>)initData[2];
		if( initData.ContainsKey(3) )
			m_OnPurchaseDeny = (System.Action)initData[3];
	}

	/// <summary>
	/// UIの初期化
	/// </summary>
	void SetupUI()
	{
		// For gems only the upper node is used, showing the gem balance change; for items the
		// lower node shows the currency spent (purchase_kind with purchase_value as a bare amount)
		// and the upper node the item gained.
		if(m_PurchaseKind == ObjKind.Gem ){
			m_DownNode.gameObject.SetActive(false);
			m_UpNode.Setup(m_PurchaseKind, m_PurchaseGemInfo);
		}else{
			m_DownNode.Setup((ObjKind)m_PurchaseItemInfo.purchase_kind, m_PurchaseItemInfo.purchase_value);
			m_UpNode.Setup(m_PurchaseKind, m_PurchaseItemInfo);
		}
		// The Inspector text is the format: {0} becomes the gem or item name and {1} the purchase
		// or recover word, and the result replaces the text.
		m_Title.text = MakeText(m_Title.text);

		m_PurchaseLabel.text = MakeText(m_PurchaseLabel.text);
	}

	string MakeText( string format )
	{
		switch( m_PurchaseKind )
		{
		case ObjKind.Gem:
			return string.Format(format, "ジェム", PURCHASE);
		case ObjKind.Heart:
			// Example: a Heart item named X turns the format "{0}{1}" into "X回復".
			return string.Format(format, m_PurchaseItemInfo.name, RECOVER);
		case ObjKind.Item:
		default:
			return string.Format(format, m_PurchaseItemInfo.name, PURCHASE);
		}
	}

	public void OnConfirm()
	{
		if( m_OnPurchaseConfirm != null )
		{
			// Touch stays disabled after confirming until OnCloseAnimationEnd turns it back on;
			// without a confirm callback the press does nothing.
			SetTouchEnable( false );
			if(m_PurchaseKind == ObjKind.Gem){
				m_OnPurchaseConfirm(m_PurchaseGemInfo);
			}else{
				m_OnPurchaseConfirm(m_PurchaseItemInfo);
			}
		}
	}

	/// <summary>
	/// オープン
	/// </summary>
	/// <param name="isFast"></param>
	public override void Open(bool isFast = false )
	{
		SetupUI();
		base.Open( isFast );
	}

	public void OnDeny()
	{
		PopupWindowManager.TempInitParam.Clear();
		// Opens an Ok popup without clearing the window log, titled for example ジェム購入 and
		// reporting the cancellation, then calls the deny callback.
		PopupWindowManager.TempInitParam.Add(0, MakeText("{0}{1}"));
		PopupWindowManager.TempInitParam.Add(1, MakeText("{0}{1}をキャンセルしました"));
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().OpenWindowWithoutClearLog( PopupWindowManager.PopupKind.Ok, PopupWindowManager.TempInitParam );

		if( m_OnPurchaseDeny != null )
		{
			m_OnPurchaseDeny();
		}
	}

	
	/// <summary>
	/// 特商法ページを表示
	/// </summary>
	public void  OnRule() {
		string url = UrlMasterData.Data.tokushoho;
		
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.specifiedtrading));
		// Key 0 is the page title and key 2 the URL passed through UrlHelper.DefaultBind.
		PopupWindowManager.TempInitParam.Add(2, UrlHelper.DefaultBind(url));
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.WebView, PopupWindowManager.TempInitParam);
	}

	
	/// <summary>
	/// 資金決済法ページを表示
	/// </summary>
	public void  OnFundShikin() {
		string url = UrlMasterData.Data.settlement;
		
		PopupWindowManager.TempInitParam.Clear();
		PopupWindowManager.TempInitParam.Add(0, SystemTextManager.GetText(SystemTextManager.Keywords.fundsettlement));
		PopupWindowManager.TempInitParam.Add(2, UrlHelper.DefaultBind(url));
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PushWindow(PopupWindowManager.PopupKind.WebView, PopupWindowManager.TempInitParam);
	}

	public void OnNo()
	{
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
	}

	public void OnClose()
	{
		SingletonMonoBehaviour<PopupWindowManager>.GetInstance().CloseWindow();
	}

	protected override void OnCloseAnimationEnd()
	{
		base.OnCloseAnimationEnd();
		SetTouchEnable( true );
	}
}
