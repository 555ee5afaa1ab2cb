/*
 * Shows the result of a purchase. Init reads the data under key 0, its kind under key 1 and an
 * optional close callback under key 2, the layout MakePayment in LifePurchaseConfirmWindow sends,
 * and fills the title, label and upper value node right away instead of on Open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 購入成功のポップアップウィンドウ
/// </summary>
public class PurchaseResultWindow : PopupWindowBase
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
	/// <summary> コールバック </summary>
	private System.Action m_Callback = null;

	//------------------------------------------.
	// インスペクタ設定パラメータ
	//------------------------------------------.
	/// <summary> タイトル </summary>
	[SerializeField] private Text m_Title = null;
	/// <summary> 購入確認ラベル </summary>
	[SerializeField] private Text m_PurchaseLabel = null;
	/// <summary> アイコン等の情報 </summary>
	[SerializeField] private ValueChangeNodeByPurchase m_UpNode = null;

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
		}else{
			m_PurchaseItemInfo = (ShopItemData)initData[0];
		}

		if( initData.ContainsKey(2) )
			m_Callback = (System.Action)initData[2];

		SetupUI();
	}

	/// <summary>
	/// UIの初期化
	/// </summary>
	void SetupUI()
	{
		if(m_PurchaseKind == ObjKind.Gem ){
			m_UpNode.Setup(m_PurchaseKind, m_PurchaseGemInfo);
		}else{
			m_UpNode.Setup(m_PurchaseKind, m_PurchaseItemInfo);
		}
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
			// For Heart the item name alone is returned and the format is ignored.
			return m_PurchaseItemInfo.name;
		case ObjKind.Item:
		default:
			return string.Format(format, m_PurchaseItemInfo.name, PURCHASE);
		}
	}

	public void OnClose()
	{
		// A callback replaces the default pop, so closing any windows is then up to the callback.
		if( m_Callback != null )
		{
			m_Callback();
		}
		else
		{
			SingletonMonoBehaviour<PopupWindowManager>.GetInstance().PopWindow(1);
		}
	}
}
